/*
 * Static helpers that show an InputForm with a caption and a prefilled value, then read back its
 * text. ShowDialog returns the raw string through its ref argument, and the other helpers parse it
 * into an IP address or number, returning null instead of throwing. The using blocks dispose each
 * form once its value has been read.
 */
using System.Windows.Forms;
using System.Net;

namespace MixConfigurator.Widgets.Components
{
    public static class InputBox
    {
        #region ----Show----
        /// <summary>
        /// defaultValue is overwritten only on OK; every other dialog result is reported as Cancel
        /// and leaves it unchanged.
        /// </summary>
        public static DialogResult ShowDialog(string caption, ref string defaultValue)
        {
            using (InputForm form = new InputForm(caption, defaultValue))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    defaultValue = form.StringValue;
                    return DialogResult.OK;
                }
                else
                {
                    return DialogResult.Cancel;
                }
            }
        }

        public static IPAddress GetIP(string caption, string defaultValue)
        {
            using (InputForm form = new InputForm(caption, defaultValue))
            {
                // Only Cancel stops here, so any other result goes on to parse the text.
                if (form.ShowDialog() == DialogResult.Cancel)
                    return null;
                // A cancelled dialog, empty text and unparsable text all yield null, so callers
                // cannot tell them apart.
                if (form.StringValue == string.Empty)
                    return null;
                try
                {
                    return IPAddress.Parse(form.StringValue);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// double.Parse without a culture argument uses the current culture, so the accepted
        /// decimal separator depends on system settings.
        /// </summary>
        public static double? GetDouble(string caption,string defaultValue)
        {
            using (InputForm form = new InputForm(caption, defaultValue))
            {
                if (form.ShowDialog() == DialogResult.Cancel)
                    return null;
                if (form.StringValue == string.Empty)
                    return null;
                try
                {
                    return double.Parse(form.StringValue);
                }
                catch
                {
                    return null;
                }
            }
        }

        public static int? GetInt(string caption, string defaultValue)
        {
            using (InputForm form = new InputForm(caption, defaultValue))
            {
                if (form.ShowDialog() == DialogResult.Cancel)
                    return null;
                if (form.StringValue == string.Empty)
                    return null;
                try
                {
                    // Text outside the int range, such as "3000000000", throws OverflowException
                    // and is caught here, returning null.
                    return int.Parse(form.StringValue);
                }
                catch
                {
                    return null;
                }
            }
        }

        public static byte? getByte(string caption, string defaultValue)
        {
            using (InputForm form = new InputForm(caption, defaultValue))
            {
                if (form.ShowDialog() == DialogResult.Cancel)
                    return null;
                if (form.StringValue == string.Empty)
                    return null;
                try
                {
                    // Only 0 to 255 parses, so "256" or "-1" returns null.
                    return byte.Parse(form.StringValue);
                }
                catch
                {
                    return null;
                }
            }
        }

        public static long? GetLong(string caption, string defaultValue)
        {
            using (InputForm form = new InputForm(caption, defaultValue))
            {
                if (form.ShowDialog() == DialogResult.Cancel)
                    return null;
                if (form.StringValue == string.Empty)
                    return null;
                try
                {
                    // Text that does not fit in a long returns null in the same way.
                    return long.Parse(form.StringValue);
                }
                catch
                {
                    return null;
                }
            }
        }
        #endregion
    }
}
