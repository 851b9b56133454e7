using System;
using System.IO;
using System.Windows.Forms;
using DeviceStandIn;
using MixConfigurator.Communication;
using Xunit;

namespace MixConfigurator.Tests
{
    /// <summary>
    /// USB as MainWindow drives it (events attached, CheckDevicePresent, RegisterHandle with a real
    /// window handle on the UI thread) against the device stand-in's USB side.
    /// </summary>
    public class UsbTests : IDisposable
    {
        /// <summary>
        /// A new directory per test instance keeps device paths from colliding between tests.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "usbtest-" + Guid.NewGuid().ToString("N"));
        readonly Form window = Ui.Do(() => new Form());
        readonly USB usb = new USB();
        int arrived, recognized, removed;
        /// <summary>
        /// Set when a recognition or removal handler runs on a thread other than the window's; the
        /// tests expect it to stay false.
        /// </summary>
        bool offUiThread;

        public UsbTests()
        {
            Directory.CreateDirectory(dir);
            usb.usbHidPort.DevicePath = Path.Combine(dir, "device");
            // A short poll interval lets plug and unplug be noticed well within the 2000 ms waits.
            usb.usbHidPort.PollInterval = 20;
            usb.OnSpecifiedDeviceArrived += (s, e) => arrived++;
            usb.OnModuleRecognizedType += (s, e) => { recognized++; offUiThread |= window.InvokeRequired; };
            usb.OnSpecifiedDeviceRemoved += (s, e) => { removed++; offUiThread |= window.InvokeRequired; };
        }

        public void Dispose()
        {
            Ui.Do(window.Dispose);
            Directory.Delete(dir, true);
        }

        UsbDevice PlugIn(string type)
        {
            // The unit has id 1 and the requested type and serves at the polled path, so starting
            // it acts as plugging in and disposing it acts as unplugging.
            var device = new UsbDevice(new Unit(1, type), usb.usbHidPort.DevicePath);
            device.Start();
            return device;
        }

        void Start()
        {
            Ui.Do(() =>
            {
                usb.CheckDevicePresent();
                usb.RegisterHandle(window.Handle);
            });
        }

        /// <summary>Lets the UI thread work for the given time, or until the condition holds.</summary>
        static void Pump(int ms, Func<bool> until = null) => Ui.Wait(until ?? (() => false), ms);

        [Fact]
        public void DevicePluggedInBeforeHandleIsRecognizedOnceOnUiThread()
        {
            using (PlugIn("2D Bootloader"))
            {
                Ui.Do(usb.CheckDevicePresent);
                // With the device present but no handle registered yet, recognition must not fire.
                Pump(100);
                Assert.Equal(0, recognized);
                Ui.Do(() => usb.RegisterHandle(window.Handle));
                Pump(2000, () => recognized == 1);
                // Registering a second time must not raise a second recognition.
                Ui.Do(() => usb.RegisterHandle(window.Handle)); // as on a re-created handle
                Pump(100);
                Assert.Equal(1, recognized);
                Assert.False(offUiThread);
                Assert.Equal(ModuleTypes.IdOf("2D Bootloader"), usb.moduleType);
            }
        }

        [Fact]
        public void RegistersAreReadAndWritten()
        {
            using (var device = PlugIn("8U"))
            {
                // Register 40 is preset, so reading two registers from 40 gives 0x1234 and then
                // the untouched 0.
                device.Unit.Registers[40] = 0x1234;
                Start();
                var values = new short[2];
                Assert.True(usb.readRegisters(40, 2, ref values));
                Assert.Equal(new short[] { 0x1234, 0 }, values);
                // Writing -2 to register 41 checks that signed values survive the round trip.
                Assert.True(usb.writeRegisters(41, 1, new short[] { -2 }));
                Assert.True(usb.readRegisters(40, 2, ref values));
                Assert.Equal(new short[] { 0x1234, -2 }, values);
            }
        }

        [Fact]
        public void UnplugIsReportedOnceAndPlugInAgainIsRecognizedAgain()
        {
            Start();
            using (PlugIn("LP"))
                Pump(2000, () => recognized == 1);
            Pump(2000, () => removed == 1);
            // The extra pumping gives a duplicate removal event time to show up.
            Pump(100);
            Assert.Equal(1, removed);
            // Unplugging clears the recognized module type.
            Assert.Null(usb.moduleType);
            using (PlugIn("FCU"))
                Pump(2000, () => recognized == 2);
            Assert.Equal(2, recognized);
            Assert.False(offUiThread);
        }

        [Fact]
        public void NothingFiresWithoutDevice()
        {
            Start();
            Pump(200);
            Assert.Equal(0, arrived + recognized + removed);
            var values = new short[1];
            // With no device present, the read returns false rather than throwing.
            Assert.False(usb.readRegisters(0, 1, ref values));
        }
    }
}
