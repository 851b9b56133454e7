/*
 * Refreshes one page of the Module2D1B view from the cached values in registers, writing text,
 * check states, combo selections, LED states and enabled flags. updateControls takes a page number
 * and, when is2D1B is false, shifts pages 2 and up by one so the blind case is skipped, then runs
 * one switch case for that page. Most writes happen only when the register's status is
 * RegisterStatus.Unblocked, while counters, LEDs and some derived texts are written every time.
 * The two lighting pages keep per-channel state between calls (isLighting1InDaliMode,
 * isLighting2InDaliMode, lighting1OldValue, lighting2OldValue), so enabling and disabling is
 * redone only when the mode or the ballast count changes. Controls are looked up by name with a
 * recursive Find, so each named control must exist and be of the cast type.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace MixConfigurator.Modules
{
    public partial class Module2D1B : Module
    {
        /// <summary>
        /// Called with the page to refresh. It reads only the cached register values and never
        /// writes registers, so calling it again with unchanged values gives the same control
        /// contents. Each case indexes registers by fixed names, so each of those keys must be
        /// present for the page being shown.
        /// </summary>
        protected override void updateControls(int pageId)
        {
           

            // silentUpdate stays true for every control write below and goes back to false only
            // after the switch, so code that reads the flag sees true while these programmatic
            // changes are made.
            silentUpdate = true;
            // All lookups below go through this one collection with Find(name, true), which also
            // searches nested containers. Indexing [0] requires at least one match, and the as
            // cast yields null if the control is of another type.
            Control.ControlCollection tbs = getControls().Controls;
            // Without the blind page the page numbers after 1 are off by one. For example, pageId
            // 2 becomes 3 (sensor inputs) and pageId 5 becomes 6 (communication), so case 2 can
            // only be reached when is2D1B is true.
            if (!is2D1B && pageId >= 2)
            {
                pageId++;
            }
            // Each case refreshes a single page, and pages other than 0 to 6 fall through the
            // switch with nothing written.
            switch (pageId)
            {
                // First lighting channel. Its mode text is set from the dip switch register and
                // then read back to choose between the DALI view and the digital view.
                case 0:

                    // Both a non-null value and Unblocked status are required, since
                    // Convert.ToUInt32 on the value follows. If either fails, the three texts keep
                    // whatever they showed before.
                    if (registers["DALI_1_DIPSWITCH"].value != null && registers["DALI_1_DIPSWITCH"].status == RegisterStatus.Unblocked)
                    {
                        // Each text is picked from one bit of the dip switch value: 0x20 for the
                        // mode, 1 for the switch type and 2 for the switch control. For example,
                        // stare = 0x21 gives "Digital Mode", "Bistable" and "DALI 1 Only".
                        uint stare = Convert.ToUInt32(registers["DALI_1_DIPSWITCH"].value);
                        (tbs.Find("LIGHTING_1_MODE", true)[0] as TextBox).Text = ((stare & 0x20) == 0x20) ? "Digital Mode" : "DALI Mode";
                        (tbs.Find("DALI_1_SWITCH_TYPE", true)[0] as TextBox).Text = ((stare & 1) == 1) ? "Bistable" : "Monostable";
                        (tbs.Find("DALI_1_SWITCH_CONTROL", true)[0] as TextBox).Text = ((stare & 2) == 2) ? "DALI 1 + DALI 2" : "DALI 1 Only";
                    }
                    //check to see if we're still in DALI mode
                    {
                        // The mode is taken from the TextBox text rather than from the register,
                        // so when the dip switch register was skipped above, the mode shown
                        // earlier is kept.
                        bool isDaliMode = (tbs.Find("LIGHTING_1_MODE", true)[0] as TextBox).Text.Contains("DALI");
                        // The mass enable/disable below runs only on a change of mode, not on
                        // every refresh.
                        if (isLighting1InDaliMode != isDaliMode)
                        {
                            bool isdali = isDaliMode;
                            // Only controls placed directly inside TableLayoutPanels of the group
                            // box are switched, and only TextBox, ComboBox, Button and Label
                            // types. The four controls named after the loop get the opposite
                            // state, so exactly one of the two views is usable.
                            foreach (Control ctrl in (tbs.Find("lighting1GroupBox", true)[0] as GroupBox).Controls)
                                if (ctrl is TableLayoutPanel)
                                    foreach (Control cc in ctrl.Controls)
                                        if (cc is TextBox)
                                            (cc as TextBox).Enabled = isdali;
                                        else if (cc is ComboBox)
                                            (cc as ComboBox).Enabled = isdali;
                                        else if (cc is Button)
                                            (cc as Button).Enabled = isdali;
                                        else if (cc is Label)
                                            (cc as Label).Enabled = isdali;
                            (tbs.Find("DIGITAL_LIGHTING_CONTROL_1", true)[0] as Label).Enabled = !isdali;
                            (tbs.Find("LIGHTING_1_CURRENT_STATUS_LED", true)[0] as SFAR.LED.LED).Enabled = !isdali;
                            (tbs.Find("DALI_1_LIGHTING_ON", true)[0] as Button).Enabled = !isdali;
                            (tbs.Find("DALI_1_LIGHTING_OFF", true)[0] as Button).Enabled = !isdali;
                            // Stores the new mode so the block above runs again only on the next
                            // change.
                            isLighting1InDaliMode = isDaliMode;

                            // int.MaxValue cannot equal a ballast count read below, so the
                            // per-ballast enable loop is forced to run on the next DALI refresh.
                            // That loop then overrides the blanket enabling done by the group box
                            // loop.
                            lighting1OldValue = int.MaxValue;
                        }
                        // In DALI mode all DALI registers of channel 1 are shown. Otherwise only
                        // the lighting LED is updated, from the coil bit.
                        if (isDaliMode)
                        {
                            // The count is parsed from the value's string form before its status
                            // is checked, so the value must be non-null and numeric even when the
                            // register is blocked. The count is then used as the number of ballast
                            // rows to fill and enable.
                            int nrofb = Convert.ToInt32(registers["DALI_1_NUMBER_OF_BALLASTS_DISCOVERED"].value.ToString());

                            // The count TextBox is updated only when Unblocked, but nrofb is used
                            // below in either case.
                            if (registers["DALI_1_NUMBER_OF_BALLASTS_DISCOVERED"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_1_NUMBER_OF_BALLASTS_DISCOVERED", true)[0] as TextBox).Text = nrofb.ToString();
                            if (registers["DALI_1_DISCOVERY_PROGRESS"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_1_DISCOVERY_PROGRESS", true)[0] as TextBox).Text = registers["DALI_1_DISCOVERY_PROGRESS"].value.ToString();
                            if (registers["DALI_1_BROADCAST_SETPOINT"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_1_BROADCAST_SETPOINT", true)[0] as TextBox).Text = registers["DALI_1_BROADCAST_SETPOINT"].value.ToString();

                            // Bit 0 of the coil register drives two controls in opposite senses:
                            // the checkbox shows the bit inverted and the LED shows it directly. A
                            // null value is treated as 0, so the checkbox becomes checked and the
                            // LED goes off.
                            if (registers["DALI_COIL_REG_2_LIGHTING_1"].status == RegisterStatus.Unblocked)
                            {
                                // Convert.ToBoolean on the masked value gives true for 1 and false
                                // for 0.
                                bool state = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_COIL_REG_2_LIGHTING_1"].value ?? (ushort)0) & 1);

                                (tbs.Find("ON_OFF_STATE", true)[0] as CheckBox).Checked = !state;
                                (tbs.Find("ON_OFF_STATE_1_CURRENT_STATUS_LED", true)[0] as SFAR.LED.LED).Active = state;

                            }

                            // Only rows 0 to nrofb - 1 are filled, and rows above keep their old
                            // text. The lookups by name expect a control for every index below
                            // nrofb.
                            for (int i = 0; i < nrofb; i++)
                            {
                                // The status text is written whatever the register's status, and
                                // its value must be non-null for ToString.
                                string ts = registers[string.Format("DALI_1_BALLAST_{0}_STATUS", i)].value.ToString();
                                // The exact string "255" is shown as "FAULT", and any other value
                                // is shown as its number.
                                if (ts.Equals("255"))
                                    ts = "FAULT";

                                (tbs.Find(string.Format("DALI_1_BALLAST_{0}_STATUS", i), true)[0] as TextBox).Text = ts;


                                // The setpoint, minimum and maximum of each ballast are written
                                // independently, each only when its own register is Unblocked.
                                if (registers[string.Format("DALI_1_BALLAST_{0}_SETPOINT", i)].status == RegisterStatus.Unblocked)
                                    (tbs.Find(string.Format("DALI_1_BALLAST_{0}_SETPOINT", i), true)[0] as TextBox).Text = registers[string.Format("DALI_1_BALLAST_{0}_SETPOINT", i)].value.ToString();
                                if (registers[string.Format("DALI_1_BALLAST_{0}_MINIMUM", i)].status == RegisterStatus.Unblocked)
                                    (tbs.Find(string.Format("DALI_1_BALLAST_{0}_MINIMUM", i), true)[0] as TextBox).Text = registers[string.Format("DALI_1_BALLAST_{0}_MINIMUM", i)].value.ToString();
                                if (registers[string.Format("DALI_1_BALLAST_{0}_MAXIMUM", i)].status == RegisterStatus.Unblocked)
                                    (tbs.Find(string.Format("DALI_1_BALLAST_{0}_MAXIMUM", i), true)[0] as TextBox).Text = registers[string.Format("DALI_1_BALLAST_{0}_MAXIMUM", i)].value.ToString();

                                // One shared blink register holds a bit per ballast, so it is
                                // checked and converted again for every row.
                                if (registers["DALI_1_BALLAST_BLINK"].value != null && registers["DALI_1_BALLAST_BLINK"].status == RegisterStatus.Unblocked)
                                {
                                    // Bit i of the mask selects combo index 1 and a clear bit
                                    // selects index 0. For example, mask 0x0005 puts index 1 on
                                    // rows 0 and 2 and index 0 on row 1.
                                    uint mask = Convert.ToUInt32(registers["DALI_1_BALLAST_BLINK"].value);
                                    (tbs.Find(string.Format("DALI_1_BALLAST_{0}_BLINK", i), true)[0] as ComboBox).SelectedIndex = ((uint)mask & (uint)(1 << i)) == (1 << i) ? 1 : 0;
                                }
                            }
                            // Enabled flags for all 16 rows are recomputed only when the count
                            // differs from the last one applied, or after a mode change reset
                            // lighting1OldValue.
                            if (lighting1OldValue != nrofb)
                            {
                                // The 16 rows are the fixed set of ballast controls. With nrofb =
                                // 3, rows 0 to 2 are enabled and rows 3 to 15 are disabled.
                                for (int i = 0; i < 16; i++)
                                {
                                    if (i < nrofb)
                                    {
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_STATUS", i), true)[0] as TextBox).Enabled = true;
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_SETPOINT", i), true)[0] as TextBox).Enabled = true;
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_MINIMUM", i), true)[0] as TextBox).Enabled = true;
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_MAXIMUM", i), true)[0] as TextBox).Enabled = true;
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_BLINK", i), true)[0] as ComboBox).Enabled = true;
                                    }
                                    else
                                    {
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_STATUS", i), true)[0] as TextBox).Enabled = false;
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_SETPOINT", i), true)[0] as TextBox).Enabled = false;
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_MINIMUM", i), true)[0] as TextBox).Enabled = false;
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_MAXIMUM", i), true)[0] as TextBox).Enabled = false;
                                        (tbs.Find(string.Format("DALI_1_BALLAST_{0}_BLINK", i), true)[0] as ComboBox).Enabled = false;
                                    }
                                }
                                // Stores the count just applied, so the 16-row loop is skipped
                                // while the count stays the same.
                                lighting1OldValue = nrofb;

                            }
                            // The fade and level settings are shown only when Unblocked, while the
                            // three frame counters after them are written every time and need
                            // non-null values.
                            if (registers["DALI_1_FADE_RATE"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_1_FADE_RATE", true)[0] as TextBox).Text = registers["DALI_1_FADE_RATE"].value.ToString();
                            if (registers["DALI_1_FADE_TIME"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_1_FADE_TIME", true)[0] as TextBox).Text = registers["DALI_1_FADE_TIME"].value.ToString();
                            if (registers["DALI_1_POWER_ON_LEVEL"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_1_POWER_ON_LEVEL", true)[0] as TextBox).Text = registers["DALI_1_POWER_ON_LEVEL"].value.ToString();
                            if (registers["DALI_1_SYSTEM_FAILURE_LEVEL"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_1_SYSTEM_FAILURE_LEVEL", true)[0] as TextBox).Text = registers["DALI_1_SYSTEM_FAILURE_LEVEL"].value.ToString();
                            (tbs.Find("DALI_1_RECEIVED_FRAMES", true)[0] as TextBox).Text = registers["DALI_1_RECEIVED_FRAMES"].value.ToString();
                            (tbs.Find("DALI_1_ERORR_FRAMES", true)[0] as TextBox).Text = registers["DALI_1_ERORR_FRAMES"].value.ToString();
                            (tbs.Find("DALI_1_TRANSMITTED_FRAMES", true)[0] as TextBox).Text = registers["DALI_1_TRANSMITTED_FRAMES"].value.ToString();
                        }
                        else
                        {
                            (tbs.Find("LIGHTING_1_CURRENT_STATUS_LED", true)[0] as SFAR.LED.LED).Active = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_COIL_REG_2_LIGHTING_1"].value ?? (ushort)0) & 1);
                        }
                    }
                    break;
                // Second lighting channel. It follows the same steps as case 0 with DALI_2
                // registers, its own group box and state fields, and DALI_COIL_REG_3 as the coil
                // register.
                case 1:
                    // Same dip switch decoding as channel 1, except that the switch control text
                    // comes from bit 8 instead of bit 2. For example, stare = 0x08 gives "DALI
                    // Mode", "Monostable" and "DALI 1 + DALI 2".
                    if (registers["DALI_2_DIPSWITCH"].value != null && registers["DALI_2_DIPSWITCH"].status == RegisterStatus.Unblocked)
                    {
                        uint stare = Convert.ToUInt32(registers["DALI_2_DIPSWITCH"].value);
                        (tbs.Find("LIGHTING_2_MODE", true)[0] as TextBox).Text = ((stare & 0x20) == 0x20) ? "Digital Mode" : "DALI Mode";
                        (tbs.Find("DALI_2_SWITCH_TYPE", true)[0] as TextBox).Text = ((stare & 1) == 1) ? "Bistable" : "Monostable";
                        (tbs.Find("DALI_2_SWITCH_CONTROL", true)[0] as TextBox).Text = ((stare & 8) == 8) ? "DALI 1 + DALI 2" : "DALI 2 Only";
                    }
                    //check to see if we're still in DALI mode
                    {
                        // As for channel 1, the mode is read back from the displayed text, so a
                        // skipped dip switch update keeps the previous mode.
                        bool isDaliMode = (tbs.Find("LIGHTING_2_MODE", true)[0] as TextBox).Text.Contains("DALI");
                        // isLighting2InDaliMode is the cached mode of this channel. The
                        // enable/disable pass runs only when it differs from the text just read.
                        if (isLighting2InDaliMode != isDaliMode)
                        {
                            bool isdali = isDaliMode;
                            foreach (Control ctrl in (tbs.Find("lighting2GroupBox", true)[0] as GroupBox).Controls)
                                if (ctrl is TableLayoutPanel)
                                    foreach (Control cc in ctrl.Controls)
                                        if (cc is TextBox)
                                            (cc as TextBox).Enabled = isdali;
                                        else if (cc is ComboBox)
                                            (cc as ComboBox).Enabled = isdali;
                                        else if (cc is Button)
                                            (cc as Button).Enabled = isdali;
                                        else if (cc is Label)
                                            (cc as Label).Enabled = isdali;
                            (tbs.Find("DIGITAL_LIGHTING_CONTROL_2", true)[0] as Label).Enabled = !isDaliMode;
                            (tbs.Find("LIGHTING_2_CURRENT_STATUS_LED", true)[0] as SFAR.LED.LED).Enabled = !isdali;
                            (tbs.Find("DALI_2_LIGHTING_ON", true)[0] as Button).Enabled = !isdali;
                            (tbs.Find("DALI_2_LIGHTING_OFF", true)[0] as Button).Enabled = !isdali;
                            isLighting2InDaliMode = isDaliMode;

                            // Forces the 16-row enable loop of this channel to run on the next
                            // DALI refresh, as lighting1OldValue does for channel 1.
                            lighting2OldValue = int.MaxValue;
                        }
                        if (isDaliMode)
                        {
                            // As in case 0, the value must be non-null and numeric even if the
                            // register is blocked, because it is parsed before the status check.
                            int nrofb = Convert.ToInt32(registers["DALI_2_NUMBER_OF_BALLASTS_DISCOVERED"].value.ToString());

                            if (registers["DALI_2_NUMBER_OF_BALLASTS_DISCOVERED"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_2_NUMBER_OF_BALLASTS_DISCOVERED", true)[0] as TextBox).Text = nrofb.ToString();
                            if (registers["DALI_2_DISCOVERY_PROGRESS"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_2_DISCOVERY_PROGRESS", true)[0] as TextBox).Text = registers["DALI_2_DISCOVERY_PROGRESS"].value.ToString();
                            if (registers["DALI_2_BROADCAST_SETPOINT"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_2_BROADCAST_SETPOINT", true)[0] as TextBox).Text = registers["DALI_2_BROADCAST_SETPOINT"].value.ToString();

                            // Bit 0 of DALI_COIL_REG_3 is shown inverted in ON_OFF_STATE_2 and
                            // direct on its LED, with null treated as 0.
                            if (registers["DALI_COIL_REG_3"].status == RegisterStatus.Unblocked)
                            {
                                bool state = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_COIL_REG_3"].value ?? (ushort)0) & 1);
                                (tbs.Find("ON_OFF_STATE_2", true)[0] as CheckBox).Checked = !state;
                                (tbs.Find("ON_OFF_STATE_2_CURRENT_STATUS_LED", true)[0] as SFAR.LED.LED).Active = state;

                            }

                            // Fills rows 0 to nrofb - 1 of channel 2. Status 255 is shown as
                            // "FAULT", and each blink bit i selects combo index 1.
                            for (int i = 0; i < nrofb; i++)
                            {
                                string ts = registers[string.Format("DALI_2_BALLAST_{0}_STATUS", i)].value.ToString();
                                if (ts.Equals("255"))
                                    ts = "FAULT";

                                (tbs.Find(string.Format("DALI_2_BALLAST_{0}_STATUS", i), true)[0] as TextBox).Text = ts;
                                if (registers[string.Format("DALI_2_BALLAST_{0}_SETPOINT", i)].status == RegisterStatus.Unblocked)
                                    (tbs.Find(string.Format("DALI_2_BALLAST_{0}_SETPOINT", i), true)[0] as TextBox).Text = registers[string.Format("DALI_2_BALLAST_{0}_SETPOINT", i)].value.ToString();
                                if (registers[string.Format("DALI_2_BALLAST_{0}_MINIMUM", i)].status == RegisterStatus.Unblocked)
                                    (tbs.Find(string.Format("DALI_2_BALLAST_{0}_MINIMUM", i), true)[0] as TextBox).Text = registers[string.Format("DALI_2_BALLAST_{0}_MINIMUM", i)].value.ToString();
                                if (registers[string.Format("DALI_2_BALLAST_{0}_MAXIMUM", i)].status == RegisterStatus.Unblocked)
                                    (tbs.Find(string.Format("DALI_2_BALLAST_{0}_MAXIMUM", i), true)[0] as TextBox).Text = registers[string.Format("DALI_2_BALLAST_{0}_MAXIMUM", i)].value.ToString();

                                // The shared blink register is checked once per row, and its bit i
                                // maps to the combo of row i.
                                if (registers["DALI_2_BALLAST_BLINK"].value != null && registers["DALI_2_BALLAST_BLINK"].status == RegisterStatus.Unblocked)
                                {
                                    uint mask = Convert.ToUInt32(registers["DALI_2_BALLAST_BLINK"].value);
                                    (tbs.Find(string.Format("DALI_2_BALLAST_{0}_BLINK", i), true)[0] as ComboBox).SelectedIndex = ((uint)mask & (uint)(1 << i)) == (1 << i) ? 1 : 0;
                                }
                            }
                            // Same rule as channel 1: the 16 rows are re-enabled only when the
                            // count changes or after a mode change reset lighting2OldValue to
                            // int.MaxValue.
                            if (lighting2OldValue != nrofb)
                            {
                                // Rows below nrofb are enabled and the others are disabled. With
                                // nrofb = 0, all 16 rows are disabled.
                                for (int i = 0; i < 16; i++)
                                {
                                    if (i < nrofb)
                                    {
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_STATUS", i), true)[0] as TextBox).Enabled = true;
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_SETPOINT", i), true)[0] as TextBox).Enabled = true;
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_MINIMUM", i), true)[0] as TextBox).Enabled = true;
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_MAXIMUM", i), true)[0] as TextBox).Enabled = true;
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_BLINK", i), true)[0] as ComboBox).Enabled = true;
                                    }
                                    else
                                    {
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_STATUS", i), true)[0] as TextBox).Enabled = false;
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_SETPOINT", i), true)[0] as TextBox).Enabled = false;
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_MINIMUM", i), true)[0] as TextBox).Enabled = false;
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_MAXIMUM", i), true)[0] as TextBox).Enabled = false;
                                        (tbs.Find(string.Format("DALI_2_BALLAST_{0}_BLINK", i), true)[0] as ComboBox).Enabled = false;
                                    }
                                }
                                // Stores the count just applied for channel 2.
                                lighting2OldValue = nrofb;

                            }
                            // Settings are shown only when Unblocked. The frame counters after
                            // them are written every time.
                            if (registers["DALI_2_FADE_RATE"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_2_FADE_RATE", true)[0] as TextBox).Text = registers["DALI_2_FADE_RATE"].value.ToString();
                            if (registers["DALI_2_FADE_TIME"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_2_FADE_TIME", true)[0] as TextBox).Text = registers["DALI_2_FADE_TIME"].value.ToString();
                            if (registers["DALI_2_POWER_ON_LEVEL"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_2_POWER_ON_LEVEL", true)[0] as TextBox).Text = registers["DALI_2_POWER_ON_LEVEL"].value.ToString();
                            if (registers["DALI_2_SYSTEM_FAILURE_LEVEL"].status == RegisterStatus.Unblocked)
                                (tbs.Find("DALI_2_SYSTEM_FAILURE_LEVEL", true)[0] as TextBox).Text = registers["DALI_2_SYSTEM_FAILURE_LEVEL"].value.ToString();
                            (tbs.Find("DALI_2_RECEIVED_FRAMES", true)[0] as TextBox).Text = registers["DALI_2_RECEIVED_FRAMES"].value.ToString();
                            (tbs.Find("DALI_2_ERORR_FRAMES", true)[0] as TextBox).Text = registers["DALI_2_ERORR_FRAMES"].value.ToString();
                            (tbs.Find("DALI_2_TRANSMITTED_FRAMES", true)[0] as TextBox).Text = registers["DALI_2_TRANSMITTED_FRAMES"].value.ToString();

                        }
                        else
                        {
                            (tbs.Find("LIGHTING_2_CURRENT_STATUS_LED", true)[0] as SFAR.LED.LED).Active = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_COIL_REG_3"].value ?? (ushort)0) & 1);
                        }
                    }
                    break;
                // Blind page, reached only when is2D1B is true because of the shift at the top.
                // The inner check repeats that condition.
                case 2:
                    if (is2D1B)
                    {
                        // Each state and timing value is shown as the register's plain number, and
                        // only when its register is Unblocked.
                        if (registers["SLATS_STATE"].status == RegisterStatus.Unblocked)
                            (tbs.Find("SLATS_STATE", true)[0] as TextBox).Text = registers["SLATS_STATE"].value.ToString();
                        if (registers["BLIND_STATE"].status == RegisterStatus.Unblocked)
                            (tbs.Find("BLIND_STATE", true)[0] as TextBox).Text = registers["BLIND_STATE"].value.ToString();
                        if (registers["BLIND_UP_TIME"].status == RegisterStatus.Unblocked)
                            (tbs.Find("BLIND_UP_TIME", true)[0] as TextBox).Text = registers["BLIND_UP_TIME"].value.ToString();
                        if (registers["BLIND_DOWN_TIME"].status == RegisterStatus.Unblocked)
                            (tbs.Find("BLIND_DOWN_TIME", true)[0] as TextBox).Text = registers["BLIND_DOWN_TIME"].value.ToString();
                        if (registers["BLIND_OFF_DELAY"].status == RegisterStatus.Unblocked)
                            (tbs.Find("BLIND_OFF_DELAY", true)[0] as TextBox).Text = registers["BLIND_OFF_DELAY"].value.ToString();
                        if (registers["SLATS_OPENING_TIME"].status == RegisterStatus.Unblocked)
                            (tbs.Find("SLATS_OPENING_TIME", true)[0] as TextBox).Text = registers["SLATS_OPENING_TIME"].value.ToString();
                        if (registers["SLATS_NUMBER_OF_STEPS"].status == RegisterStatus.Unblocked)
                            (tbs.Find("SLATS_NUMBER_OF_STEPS", true)[0] as TextBox).Text = registers["SLATS_NUMBER_OF_STEPS"].value.ToString();
                        // The value is parsed from its string form. Any nonzero number checks the
                        // box.
                        if (registers["SLATS_BLOCKING_LOCAL"].status == RegisterStatus.Unblocked)
                            (tbs.Find("SLATS_BLOCKING_LOCAL", true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["SLATS_BLOCKING_LOCAL"].value.ToString()));

                        // Bit 128 of the motor dip switch register chooses "Shutter" when set and
                        // "Blind" when clear. A null value counts as 0 and gives "Blind", and this
                        // text is written whatever the register's status.
                        bool shutter = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_1_DIPSWITCH_MOTOR"].value ?? (ushort)0) & 128);
                        (tbs.Find("BLIND_CONTROL_MODE", true)[0] as TextBox).Text = shutter ? "Shutter" : "Blind";
                    }
                    break;
                // Sensor input page. Indexes run from 0 to noOfSI - 1, and each index names its
                // own SI and PIR controls and registers.
                case 3:
                    {
                        for (int i = 0; i < noOfSI; i++)
                        {
                            // SI_FLAG holds one bit per input, and bit i lights the LED of input
                            // i. The (ushort) unboxing requires the value to be a boxed ushort,
                            // and null counts as 0.
                            if (registers["SI_FLAG"].status == RegisterStatus.Unblocked)
                                (tbs.Find(string.Format("SI{0}_FLAG", i), true)[0] as SFAR.LED.LED).Active = Convert.ToBoolean(((ushort)(registers["SI_FLAG"].value ?? (ushort)0) & ((ushort)1 << i)));

                            if (registers[string.Format("SI{0}_PIR_TYPE", i)].status == RegisterStatus.Unblocked)
                            {
                                // Register value 5 selects combo index 0 and 6 selects index 1.
                                // Any other value leaves the current selection unchanged.
                                switch (Convert.ToUInt16(registers[string.Format("SI{0}_PIR_TYPE", i)].value))
                                {
                                    case 5:
                                        (tbs.Find(string.Format("SI{0}_PIR_TYPE", i), true)[0] as ComboBox).SelectedIndex = 0;
                                        break;
                                    case 6:
                                        (tbs.Find(string.Format("SI{0}_PIR_TYPE", i), true)[0] as ComboBox).SelectedIndex = 1;
                                        break;

                                }
                            }

                            // Within each input's own blocking register, the box is checked when
                            // bit 8 is set. For example, value 0x0C checks it and value 0x04
                            // leaves it unchecked.
                            if (registers[string.Format("SI{0}_INPUT_BLOCKING", i)].status == RegisterStatus.Unblocked)
                                (tbs.Find(string.Format("SI{0}_INPUT_BLOCKING", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers[string.Format("SI{0}_INPUT_BLOCKING", i)].value ?? (ushort)0) & 8);
                            // The PIR off delay is shown as its plain number when Unblocked.
                            if (registers[string.Format("PIR{0}_OFF_DELAY", i)].status == RegisterStatus.Unblocked)
                                (tbs.Find(string.Format("PIR{0}_OFF_DELAY", i), true)[0] as TextBox).Text = registers[string.Format("PIR{0}_OFF_DELAY", i)].value.ToString();
                        }
                        (tbs.Find("PIR0_STATUS", true)[0] as SFAR.LED.LED).Active = Convert.ToBoolean(Convert.ToUInt16(registers["PIR_STATUS"].value ?? (ushort)0) & 1);
                        (tbs.Find("PIR1_STATUS", true)[0] as SFAR.LED.LED).Active = Convert.ToBoolean(Convert.ToUInt16(registers["PIR_STATUS"].value ?? (ushort)0) & 2);
                        (tbs.Find("SI0_CONTROL_MODE", true)[0] as TextBox).Text = ((Convert.ToUInt32(registers["SI_CONTROL_MODE"].value) & 4) == 4) ? "DALI 1 + DALI 2" : "DALI 1 Only";
                        (tbs.Find("SI1_CONTROL_MODE", true)[0] as TextBox).Text = ((Convert.ToUInt32(registers["SI_CONTROL_MODE"].value) & 16) == 16) ? "DALI 1 + DALI 2" : "DALI 2 Only";

                    }
                    break;
                // Digital input page. Indexes run from 1 to noOfDI to match the control names, so
                // input i reads bit i - 1 of the shared registers.
                case 4:
                    {
                        // For example, with i = 2 the code tests bit value 2 of DIGITAL_INPUT for
                        // the LED and of DIGITAL_INPUT_BLOCKING for the checkbox.
                        for (int i = 1; i <= noOfDI; i++)
                        {
                            (tbs.Find(string.Format("DI{0}_STATE", i), true)[0] as SFAR.LED.LED).Active = Convert.ToBoolean(((ushort)(registers["DIGITAL_INPUT"].value ?? (ushort)0) & ((ushort)1 << (i - 1))));
                            // The LED is set every time, while the blocking checkbox is set only
                            // when DIGITAL_INPUT_BLOCKING is Unblocked.
                            if (registers["DIGITAL_INPUT_BLOCKING"].status == RegisterStatus.Unblocked)
                                (tbs.Find(string.Format("DI{0}_INPUT_BLOCKING", i), true)[0] as CheckBox).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["DIGITAL_INPUT_BLOCKING"].value ?? (ushort)0) & (1 << (i - 1)));
                        }
                        (tbs.Find("DI1_CONTROL_MODE", true)[0] as TextBox).Text = ((Convert.ToUInt32(registers["DIGITAL_INPUT_CONTROL_MODE"].value) & 2) == 2) ? "DALI 1 + DALI 2" : "DALI 1 Only";
                        (tbs.Find("DI2_CONTROL_MODE", true)[0] as TextBox).Text = ((Convert.ToUInt32(registers["DIGITAL_INPUT_CONTROL_MODE"].value) & 8) == 8) ? "DALI 1 + DALI 2" : "DALI 2 Only";
                        // Bit 4 (value 16) of each dimming register is shown inverted. For
                        // example, 0x10 clears the checkbox and 0x00 checks it.
                        if (registers["DI1_DIMMING"].status == RegisterStatus.Unblocked)
                        {
                            bool state = Convert.ToBoolean(Convert.ToUInt16(registers["DI1_DIMMING"].value ?? (ushort)0) & (1 << 4));
                            (tbs.Find("DI1_DIMMING", true)[0] as CheckBox).Checked = !state;

                        }
                        // Same rule for the second input, using its own register.
                        if (registers["DI2_DIMMING"].status == RegisterStatus.Unblocked)
                        {
                            bool state = Convert.ToBoolean(Convert.ToUInt16(registers["DI2_DIMMING"].value ?? (ushort)0) & (1 << 4));
                            (tbs.Find("DI2_DIMMING", true)[0] as CheckBox).Checked = !state;
                        }


                    }
                    break;
                // Digital output page. The loop index is 0-based for the register bit and 1-based
                // for the control names, so output DO1 shows bit 0.
                case 5:
                    {
                        // Bit i of DIGITAL_OUTPUT drives the LED named DO(i+1). The value must be
                        // a boxed ushort or null, and null turns every LED off.
                        for (int i = 0; i < noOfDO; i++)
                            (tbs.Find(string.Format("DO{0}_STATE", i + 1), true)[0] as SFAR.LED.LED).Active = Convert.ToBoolean(((ushort)(registers["DIGITAL_OUTPUT"].value ?? (ushort)0) & ((ushort)1 << i)));
                        // The watchdog value is shown as its plain number only when Unblocked.
                        if (registers["WATCHDOG"].status == RegisterStatus.Unblocked)
                            (tbs.Find("WATCHDOG", true)[0] as TextBox).Text = registers["WATCHDOG"].value.ToString();
                    }
                    break;
                // Communication page: it shows the baud rate and protocol from the dip switch,
                // uptime, firmware, address, reply delay and message counters.
                case 6:
                    {
                        // Without a dip switch value the baud rate text falls back to BOUD_RATE
                        // times 10, and the protocol text is left unchanged.
                        if (registers["CFG_DIP_SWITCH"].value != null)
                        {


                            // Unboxing requires the value to be a boxed ushort. Bits 0 to 2 choose
                            // the baud text and bits 3 and 4 choose the protocol.
                            ushort dipValue = (ushort)registers["CFG_DIP_SWITCH"].value;
                            // Settings 1 to 7 of the low three bits each map to a fixed baud text.
                            // Setting 0 uses the default branch.
                            switch (dipValue & 0x0007)
                            {
                                case 1:
                                    (tbs.Find("actualBaudrate", true)[0] as TextBox).Text = "19200 baud";
                                    break;
                                case 2:
                                    (tbs.Find("actualBaudrate", true)[0] as TextBox).Text = "4800 baud";
                                    break;
                                case 3:
                                    (tbs.Find("actualBaudrate", true)[0] as TextBox).Text = "57600 baud";
                                    break;
                                case 4:
                                    (tbs.Find("actualBaudrate", true)[0] as TextBox).Text = "76800 baud";
                                    break;
                                case 5:
                                    (tbs.Find("actualBaudrate", true)[0] as TextBox).Text = "38400 baud";
                                    break;
                                case 6:
                                    (tbs.Find("actualBaudrate", true)[0] as TextBox).Text = "9600 baud";
                                    break;
                                case 7:
                                    (tbs.Find("actualBaudrate", true)[0] as TextBox).Text = "115200 baud";
                                    break;
                                // Setting 0 shows the BOUD_RATE register value multiplied by 10.
                                // For example, 960 becomes "9600 baud".
                                default:
                                    (tbs.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                                    break;
                            }
                            // The protocol comes from bits 3 and 4. For example, dipValue 0x16 has
                            // low bits 6 ("9600 baud") and (0x16 >> 3) & 3 = 2, which gives
                            // "Modbus ASCII".
                            string protocol_text = "";
                            switch ((dipValue >> 3) & 0x0003)
                            {
                                case 0:
                                    protocol_text = "Modbus RTU";
                                    break;
                                case 2:
                                    protocol_text = "Modbus ASCII";
                                    break;
                                // Values 1 and 3 of the two protocol bits are shown as "Unknown".
                                default:
                                    protocol_text = "Unknown";
                                    break;
                            }
                            (tbs.Find("ProtocolType", true)[0] as TextBox).Text = protocol_text;
                        }
                        else
                            (tbs.Find("actualBaudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                        // LIVE_TIME must be a boxed uint for this unboxing and is taken as a count
                        // of seconds.
                        uint uptime = (uint)registers["LIVE_TIME"].value;
                        // TimeSpan formatting shows days before the dot. For example, 90061
                        // seconds gives "1.01:01:01".
                        TimeSpan tt = TimeSpan.FromSeconds(uptime);
                        (tbs.Find("LIVE_TIME", true)[0] as TextBox).Text = tt.ToString();

                        // Only the high byte is used, split into decimal tens and units. For
                        // example, 0x2A00 gives fw 42, which is shown as "4.2".
                        int fw = (((ushort)registers["FIRMWARE_VERSION"].value) & 0xFF00) >> 8;
                        (tbs.Find("FIRMWARE_VERSION", true)[0] as Label).Text = string.Format("{0}.{1}", fw / 10, fw % 10);
                        if (registers["MODBUS_ADDRESS"].status == RegisterStatus.Unblocked)
                            (tbs.Find("MODBUS_ADDRESS", true)[0] as TextBox).Text = registers["MODBUS_ADDRESS"].value.ToString();
                        // Unlike the default baud text above, this box shows the raw register
                        // value without multiplying by 10.
                        if (registers["BOUD_RATE"].status == RegisterStatus.Unblocked)
                            (tbs.Find("baudrate", true)[0] as TextBox).Text = ((ushort)registers["BOUD_RATE"].value).ToString();
                        // The reply delay is shown as its raw ushort value. The three message
                        // counters after it are written every time and need non-null values.
                        if (registers["REPLY_DELAY"].status == RegisterStatus.Unblocked)
                            (tbs.Find("response", true)[0] as TextBox).Text = ((ushort)registers["REPLY_DELAY"].value).ToString();
                        (tbs.Find("RECEIVED_MESSAGES", true)[0] as TextBox).Text = registers["RECEIVED_MESSAGES"].value.ToString();
                        (tbs.Find("ERROR_MESSAGES", true)[0] as TextBox).Text = registers["ERROR_MESSAGES"].value.ToString();
                        (tbs.Find("SENT_MESSAGES", true)[0] as TextBox).Text = registers["SENT_MESSAGES"].value.ToString();
                    }
                    break;



            }
            // Cleared only after the selected case has written all its controls.
            silentUpdate = false;
        }
   
    }
}
