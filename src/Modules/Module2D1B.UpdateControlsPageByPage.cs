/*
 * Fills one page of the module's configuration form from cached register values, setting text,
 * check states, LED activity, combo selections and enabled flags. The page index picks one of
 * seven sections: two DALI lighting channels, blind motor settings, sensor inputs, digital inputs,
 * digital outputs and the bus communication settings. Any other index only toggles silentUpdate.
 * Each control is found by name with a recursive search, and each value is read from the registers
 * collection under a matching key. Bit fields packed into single registers, such as dip switches,
 * flag words and blocking masks, are split into per-control values with shifts and masks.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SFAR.LED;

namespace MixConfigurator.Modules
{
    public partial class Module2D1B : Module
    {
        /// <summary>
        /// Reads register values that are already cached and writes them into the controls of the
        /// chosen page. It reads no device and returns nothing. Several DALI and motor fields call
        /// value.ToString() or Convert on a value with no null guard, so those registers must hold
        /// a value before the page is refreshed.
        /// </summary>
        protected override void updateControlsPageByPage(int page)
        {
            // Raised before any control is written and lowered only after the selected page is
            // finished, so it brackets every change this method makes to the controls.
            silentUpdate = true;
            // Find(name, true) searches every descendant of this collection, not just its direct
            // children. It returns an empty array when no control has that name, and the [0] index
            // used throughout then throws.
            var controls = getControls().Controls;
            // Pages 0 and 1 are the two DALI channels and share the same layout. They differ in
            // their control and register prefixes, their coil register and the dip-switch bit used
            // for switch control.
            switch (page)
            {
                // DALI channel 1.
                case 0:
                    #region DALI 1
                    // When the dip-switch register is still null, the mode text box keeps whatever
                    // it showed before. The DALI or digital branch below is then chosen from that
                    // old text.
                    if (registers["DALI_1_DIPSWITCH"].value != null)
                    {
                        // Bit 5 selects digital or DALI mode and bit 0 selects the switch type.
                        // Bit 1 gives the switch-control text, whereas channel 2 reads bit 3 for
                        // the same thing. For example, 0x21 (bits 5 and 0 set) shows "Digital
                        // Mode" and "Bistable".
                        UInt32 dipSwitchConfig = Convert.ToUInt32(registers["DALI_1_DIPSWITCH"].value);

                        ((TextBox)controls.Find("LIGHTING_1_MODE", true)[0]).Text = ((dipSwitchConfig & (1 << 5)) == (1 << 5)) ? "Digital Mode" : "DALI Mode";
                        ((TextBox)controls.Find("DALI_1_SWITCH_TYPE", true)[0]).Text = ((dipSwitchConfig & 1) == 1) ? "Bistable" : "Monostable";
                        ((TextBox)controls.Find("DALI_1_SWITCH_CONTROL", true)[0]).Text = ((dipSwitchConfig & (1 << 1)) == (1 << 1)) ? "DALI 1 + DALI 2" : "DALI 1 Only";
                        // Re-enables every TextBox, ComboBox, Button and Label that sits directly
                        // inside a TableLayoutPanel of the channel's group box. Controls nested
                        // deeper, and controls placed directly in the group box, are not visited.
                        foreach (var o in ((GroupBox)controls.Find("lighting1GroupBox", true)[0]).Controls)
                        {
                            // Only direct TableLayoutPanel children of the group box are walked.
                            // Any other child is skipped.
                            if (o is TableLayoutPanel)
                            {
                                // Fixed at true here, and false in the matching loop of the
                                // digital branch. That is the only difference between the two
                                // loops.
                                var enabledCond = true;
                                // Each type is cast separately before Enabled is set. Any other
                                // control type in the panel, such as a CheckBox, keeps its current
                                // state.
                                foreach (var o1 in ((TableLayoutPanel)o).Controls)
                                {
                                    // The type checks run in order and stop at the first match.
                                    if (o1 is TextBox)
                                        ((TextBox)o1).Enabled = enabledCond;
                                    else if (o1 is ComboBox)
                                        ((ComboBox)o1).Enabled = enabledCond;
                                    else if (o1 is Button)
                                        ((Button)o1).Enabled = enabledCond;
                                    else if (o1 is Label)
                                        ((Label)o1).Enabled = enabledCond;
                                }
                            }
                        }
                    }
                    // The branch is chosen from the displayed text rather than the raw register.
                    // Any text containing "DALI" counts as DALI mode, which includes "DALI Mode".
                    // All ballast, fade and frame-counter fields below are refreshed only inside
                    // this branch.
                    if (((TextBox)controls.Find("LIGHTING_1_MODE", true)[0]).Text.Contains("DALI"))
                    {
                        ((Label)controls.Find("DIGITAL_LIGHTING_CONTROL_1", true)[0]).Enabled = false;
                        ((LED)controls.Find("LIGHTING_1_CURRENT_STATUS_LED", true)[0]).Enabled = false;
                        ((Button)controls.Find("DALI_1_LIGHTING_ON", true)[0]).Enabled = false;
                        ((Button)controls.Find("DALI_1_LIGHTING_OFF", true)[0]).Enabled = false;

                    // The count is parsed from the register's string form and decides how many of
                    // the 16 ballast rows are filled and enabled. A null value here throws before
                    // any ballast row is touched.
                    int ballastsDiscovered = Convert.ToInt32(registers["DALI_1_NUMBER_OF_BALLASTS_DISCOVERED"].value.ToString());
                    ((TextBox)controls.Find("DALI_1_NUMBER_OF_BALLASTS_DISCOVERED", true)[0]).Text = ballastsDiscovered.ToString();
                    ((TextBox)controls.Find("DALI_1_DISCOVERY_PROGRESS", true)[0]).Text = registers["DALI_1_DISCOVERY_PROGRESS"].value.ToString();
                    ((TextBox)controls.Find("DALI_1_BROADCAST_SETPOINT", true)[0]).Text = registers["DALI_1_BROADCAST_SETPOINT"].value.ToString();
                    // Bit 0 of the lighting-1 coil register drives two controls in opposite
                    // senses. The LED shows the bit as it is, while the check box shows it
                    // inverted.
                    Boolean onOffStateSwitch = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_COIL_REG_2_LIGHTING_1"].value ?? (UInt16)0) & (1 << 0));
                    ((CheckBox)controls.Find("ON_OFF_STATE", true)[0]).Checked = !onOffStateSwitch;
                    ((LED)controls.Find("ON_OFF_STATE_1_CURRENT_STATUS_LED", true)[0]).Active = onOffStateSwitch;
                    // Rows 0 up to ballastsDiscovered - 1 are filled and enabled. With 3 ballasts,
                    // rows 0, 1 and 2 are filled here and rows 3 to 15 are disabled by the loop
                    // further down.
                    for (int i = 0; i < ballastsDiscovered; i++)
                    {
                        // Each row reads its own per-ballast register, named by inserting the row
                        // index into the key.
                        string statusValue = registers[String.Format("DALI_1_BALLAST_{0}_STATUS", i)].value.ToString();
                        // The raw value 255 is shown as the word FAULT. Every other status value
                        // is shown as its number.
                        if (statusValue.Equals("255"))
                            statusValue = "FAULT";
                        ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_STATUS", i), true)[0]).Text = statusValue;
                        ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_SETPOINT", i), true)[0]).Text = registers[String.Format("DALI_1_BALLAST_{0}_SETPOINT", i)].value.ToString();
                        ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_MINIMUM", i), true)[0]).Text = registers[String.Format("DALI_1_BALLAST_{0}_MINIMUM", i)].value.ToString();
                        ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_MAXIMUM", i), true)[0]).Text = registers[String.Format("DALI_1_BALLAST_{0}_MAXIMUM", i)].value.ToString();
                        // The key has no {0} placeholder, so String.Format returns it unchanged.
                        // Every row therefore reads the same blink register and picks its own bit
                        // i from it.
                        if (registers[String.Format("DALI_1_BALLAST_BLINK", i)].value != null)
                        {
                            // Bit i maps to combo index 1 when set and index 0 when clear. For
                            // example, blink value 0x0005 selects index 1 for rows 0 and 2 and
                            // index 0 for row 1.
                            UInt32 blinkValue = Convert.ToUInt32(registers[String.Format("DALI_1_BALLAST_BLINK", i)].value);

                            ((ComboBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_BLINK", i), true)[0]).SelectedIndex = ((blinkValue & (1 << i)) == (1 << i)) ? 1 : 0;
                        }
                        ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_STATUS", i), true)[0]).Enabled = true;
                        ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_SETPOINT", i), true)[0]).Enabled = true;
                        ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_MINIMUM", i), true)[0]).Enabled = true;
                        ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_MAXIMUM", i), true)[0]).Enabled = true;
                        ((ComboBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_BLINK", i), true)[0]).Enabled = true;
                    }
                    // With 16 or more ballasts no row is disabled. With 0 ballasts every row from
                    // 15 down to 0 is disabled.
                    if (ballastsDiscovered < 16)
                    {
                        // Counts down from the last row, 15, to the first undiscovered row. With
                        // ballastsDiscovered = 3 it visits rows 15 through 3.
                        for (int i = 15; i > ballastsDiscovered - 1; i--)
                        {
                            ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_STATUS", i), true)[0]).Enabled = false;
                            ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_SETPOINT", i), true)[0]).Enabled = false;
                            ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_MINIMUM", i), true)[0]).Enabled = false;
                            ((TextBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_MAXIMUM", i), true)[0]).Enabled = false;
                            ((ComboBox)controls.Find(String.Format("DALI_1_BALLAST_{0}_BLINK", i), true)[0]).Enabled = false;
                        }
                    }
                    ((TextBox)controls.Find("DALI_1_FADE_RATE", true)[0]).Text = registers["DALI_1_FADE_RATE"].value.ToString();
                        ((TextBox)controls.Find("DALI_1_FADE_TIME", true)[0]).Text = registers["DALI_1_FADE_TIME"].value.ToString();
                        ((TextBox)controls.Find("DALI_1_POWER_ON_LEVEL", true)[0]).Text = registers["DALI_1_POWER_ON_LEVEL"].value.ToString();
                        ((TextBox)controls.Find("DALI_1_SYSTEM_FAILURE_LEVEL", true)[0]).Text = registers["DALI_1_SYSTEM_FAILURE_LEVEL"].value.ToString();
                        ((TextBox)controls.Find("DALI_1_RECEIVED_FRAMES", true)[0]).Text = registers["DALI_1_RECEIVED_FRAMES"].value.ToString();
                        ((TextBox)controls.Find("DALI_1_ERORR_FRAMES", true)[0]).Text = registers["DALI_1_ERORR_FRAMES"].value.ToString();
                        ((TextBox)controls.Find("DALI_1_TRANSMITTED_FRAMES", true)[0]).Text = registers["DALI_1_TRANSMITTED_FRAMES"].value.ToString();
                    }
                    else
                    {
                        ((Label)controls.Find("DIGITAL_LIGHTING_CONTROL_1", true)[0]).Enabled = true;
                        ((LED)controls.Find("LIGHTING_1_CURRENT_STATUS_LED", true)[0]).Enabled = true;
                        ((Button)controls.Find("DALI_1_LIGHTING_ON", true)[0]).Enabled = true;
                        ((Button)controls.Find("DALI_1_LIGHTING_OFF", true)[0]).Enabled = true;
                        ((LED)controls.Find("LIGHTING_1_CURRENT_STATUS_LED", true)[0]).Active = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_COIL_REG_2_LIGHTING_1"].value ?? (UInt16)0) & (1 << 0));
                        // Runs after the four digital-mode controls above are enabled. Because it
                        // runs last, its false setting overrides any earlier Enabled value for the
                        // controls it reaches.
                        foreach (var o in ((GroupBox)controls.Find("lighting1GroupBox", true)[0]).Controls)
                        {
                            // Same panel walk as the DALI-mode loop, but here it disables the
                            // controls.
                            if (o is TableLayoutPanel)
                            {
                                // False here is what separates digital mode from the enabling loop
                                // that runs when the dip switch is read.
                                var enabledCond = false;
                                // Only direct TextBox, ComboBox, Button and Label children of each
                                // panel are changed.
                                foreach (var o1 in ((TableLayoutPanel)o).Controls)
                                {
                                    // Other control types keep their state.
                                    if (o1 is TextBox)
                                        ((TextBox)o1).Enabled = enabledCond;
                                    else if (o1 is ComboBox)
                                        ((ComboBox)o1).Enabled = enabledCond;
                                    else if (o1 is Button)
                                        ((Button)o1).Enabled = enabledCond;
                                    else if (o1 is Label)
                                        ((Label)o1).Enabled = enabledCond;
                                }
                            }
                        }
                    }
                    #endregion
                    // Ends the DALI 1 page.
                    break;
                // DALI channel 2. It mirrors page 0 with the DALI_2 names and its own coil
                // register.
                case 1:
                    #region DALI 2
                    // A null dip-switch register leaves the previous mode text in place, and that
                    // text then chooses the branch below.
                    if (registers["DALI_2_DIPSWITCH"].value != null)
                    {
                        // Bits 5 and 0 mean the same as on channel 1, but switch control is read
                        // from bit 3 instead of bit 1. For example, 0x08 shows "DALI Mode",
                        // "Monostable" and "DALI 1 + DALI 2".
                        UInt32 dipSwitchConfig = Convert.ToUInt32(registers["DALI_2_DIPSWITCH"].value);

                        ((TextBox)controls.Find("LIGHTING_2_MODE", true)[0]).Text = ((dipSwitchConfig & (1 << 5)) == (1 << 5)) ? "Digital Mode" : "DALI Mode";
                        ((TextBox)controls.Find("DALI_2_SWITCH_TYPE", true)[0]).Text = ((dipSwitchConfig & 1) == 1) ? "Bistable" : "Monostable";
                        ((TextBox)controls.Find("DALI_2_SWITCH_CONTROL", true)[0]).Text = ((dipSwitchConfig & (1 << 3)) == (1 << 3)) ? "DALI 1 + DALI 2" : "DALI 2 Only";
                        // Enables the direct TextBox, ComboBox, Button and Label children of each
                        // TableLayoutPanel in the channel 2 group box.
                        foreach (var o in ((GroupBox)controls.Find("lighting2GroupBox", true)[0]).Controls)
                        {
                            if (o is TableLayoutPanel)
                            {
                                var enabledCond = true;
                                foreach (var o1 in ((TableLayoutPanel)o).Controls)
                                {
                                    if (o1 is TextBox)
                                        ((TextBox)o1).Enabled = enabledCond;
                                    else if (o1 is ComboBox)
                                        ((ComboBox)o1).Enabled = enabledCond;
                                    else if (o1 is Button)
                                        ((Button)o1).Enabled = enabledCond;
                                    else if (o1 is Label)
                                        ((Label)o1).Enabled = enabledCond;
                                }
                            }
                        }
                    }
                    // Any mode text containing "DALI" keeps the digital controls disabled and
                    // refreshes the ballast and counter fields. Otherwise the digital branch
                    // enables them and disables the panels.
                    if (((TextBox)controls.Find("LIGHTING_2_MODE", true)[0]).Text.Contains("DALI"))
                    {
                        ((Label)controls.Find("DIGITAL_LIGHTING_CONTROL_2", true)[0]).Enabled = false;
                        ((LED)controls.Find("LIGHTING_2_CURRENT_STATUS_LED", true)[0]).Enabled = false;
                        ((Button)controls.Find("DALI_2_LIGHTING_ON", true)[0]).Enabled = false;
                        ((Button)controls.Find("DALI_2_LIGHTING_OFF", true)[0]).Enabled = false;

                    // Sets how many of the 16 ballast rows on channel 2 are filled and enabled.
                    int ballastsDiscovered = Convert.ToInt32(registers["DALI_2_NUMBER_OF_BALLASTS_DISCOVERED"].value.ToString());
                    ((TextBox)controls.Find("DALI_2_NUMBER_OF_BALLASTS_DISCOVERED", true)[0]).Text = ballastsDiscovered.ToString();
                    ((TextBox)controls.Find("DALI_2_DISCOVERY_PROGRESS", true)[0]).Text = registers["DALI_2_DISCOVERY_PROGRESS"].value.ToString();
                    ((TextBox)controls.Find("DALI_2_BROADCAST_SETPOINT", true)[0]).Text = registers["DALI_2_BROADCAST_SETPOINT"].value.ToString();
                    // Channel 2 takes its on/off bit from bit 0 of DALI_COIL_REG_3, not from a
                    // lighting-specific coil register as channel 1 does.
                    Boolean onOffStateSwitch = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_COIL_REG_3"].value ?? (UInt16)0) & (1 << 0));
                    ((CheckBox)controls.Find("ON_OFF_STATE_2", true)[0]).Checked = !onOffStateSwitch; // active low
                    ((LED)controls.Find("ON_OFF_STATE_2_CURRENT_STATUS_LED", true)[0]).Active = onOffStateSwitch;
                    // Fills rows 0 up to ballastsDiscovered - 1 from their per-ballast registers.
                    for (int i = 0; i < ballastsDiscovered; i++)
                    {
                        string statusValue = registers[String.Format("DALI_2_BALLAST_{0}_STATUS", i)].value.ToString();
                        if (statusValue.Equals("255"))
                            statusValue = "FAULT";
                        ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_STATUS", i), true)[0]).Text = statusValue;
                        ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_SETPOINT", i), true)[0]).Text = registers[String.Format("DALI_2_BALLAST_{0}_SETPOINT", i)].value.ToString();
                        ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_MINIMUM", i), true)[0]).Text = registers[String.Format("DALI_2_BALLAST_{0}_MINIMUM", i)].value.ToString();
                        ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_MAXIMUM", i), true)[0]).Text = registers[String.Format("DALI_2_BALLAST_{0}_MAXIMUM", i)].value.ToString();
                        // This key also has no placeholder, so every row reads one shared blink
                        // register and tests its own bit i.
                        if (registers[String.Format("DALI_2_BALLAST_BLINK", i)].value != null)
                        {
                            // A set bit i selects combo index 1 and a clear bit selects index 0.
                            UInt32 blinkValue = Convert.ToUInt32(registers[String.Format("DALI_2_BALLAST_BLINK", i)].value);

                            ((ComboBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_BLINK", i), true)[0]).SelectedIndex = ((blinkValue & (1 << i)) == (1 << i)) ? 1 : 0;
                        }
                        ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_STATUS", i), true)[0]).Enabled = true;
                        ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_SETPOINT", i), true)[0]).Enabled = true;
                        ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_MINIMUM", i), true)[0]).Enabled = true;
                        ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_MAXIMUM", i), true)[0]).Enabled = true;
                        ((ComboBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_BLINK", i), true)[0]).Enabled = true;
                    }
                    // Disables every row from the discovered count up to 15. Nothing is disabled
                    // when 16 or more ballasts are reported.
                    if (ballastsDiscovered < 16)
                    {
                        // Counts down from row 15 to the first row that was not discovered.
                        for (int i = 15; i > ballastsDiscovered - 1; i--)
                        {
                            ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_STATUS", i), true)[0]).Enabled = false;
                            ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_SETPOINT", i), true)[0]).Enabled = false;
                            ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_MINIMUM", i), true)[0]).Enabled = false;
                            ((TextBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_MAXIMUM", i), true)[0]).Enabled = false;
                            ((ComboBox)controls.Find(String.Format("DALI_2_BALLAST_{0}_BLINK", i), true)[0]).Enabled = false;
                        }
                    }
                    ((TextBox)controls.Find("DALI_2_FADE_RATE", true)[0]).Text = registers["DALI_2_FADE_RATE"].value.ToString();
                        ((TextBox)controls.Find("DALI_2_FADE_TIME", true)[0]).Text = registers["DALI_2_FADE_TIME"].value.ToString();
                        ((TextBox)controls.Find("DALI_2_POWER_ON_LEVEL", true)[0]).Text = registers["DALI_2_POWER_ON_LEVEL"].value.ToString();
                        ((TextBox)controls.Find("DALI_2_SYSTEM_FAILURE_LEVEL", true)[0]).Text = registers["DALI_2_SYSTEM_FAILURE_LEVEL"].value.ToString();
                        ((TextBox)controls.Find("DALI_2_RECEIVED_FRAMES", true)[0]).Text = registers["DALI_2_RECEIVED_FRAMES"].value.ToString();
                        ((TextBox)controls.Find("DALI_2_ERORR_FRAMES", true)[0]).Text = registers["DALI_2_ERORR_FRAMES"].value.ToString();
                        ((TextBox)controls.Find("DALI_2_TRANSMITTED_FRAMES", true)[0]).Text = registers["DALI_2_TRANSMITTED_FRAMES"].value.ToString();
                    }
                    else
                    {
                        ((Label)controls.Find("DIGITAL_LIGHTING_CONTROL_2", true)[0]).Enabled = true;
                        ((LED)controls.Find("LIGHTING_2_CURRENT_STATUS_LED", true)[0]).Enabled = true;
                        ((Button)controls.Find("DALI_2_LIGHTING_ON", true)[0]).Enabled = true;
                        ((Button)controls.Find("DALI_2_LIGHTING_OFF", true)[0]).Enabled = true;
                        ((LED)controls.Find("LIGHTING_2_CURRENT_STATUS_LED", true)[0]).Active = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_COIL_REG_3"].value ?? (UInt16)0) & (1 << 0));
                        // Runs after the digital controls are enabled, so the false setting it
                        // applies to the panels is the final state.
                        foreach (var o in ((GroupBox)controls.Find("lighting2GroupBox", true)[0]).Controls)
                        {
                            if (o is TableLayoutPanel)
                            {
                                var enabledCond = false;
                                foreach (var o1 in ((TableLayoutPanel)o).Controls)
                                {
                                    if (o1 is TextBox)
                                        ((TextBox)o1).Enabled = enabledCond;
                                    else if (o1 is ComboBox)
                                        ((ComboBox)o1).Enabled = enabledCond;
                                    else if (o1 is Button)
                                        ((Button)o1).Enabled = enabledCond;
                                    else if (o1 is Label)
                                        ((Label)o1).Enabled = enabledCond;
                                }
                            }
                        }
                    }
                    #endregion
                    // Ends the DALI 2 page.
                    break;
                // Blind motor page. It reads no registers unless the module is a 2D1B.
                case 2:
                    #region MOTOR 1 SETTINGS
                    // When the flag is false, every control on this page keeps its previous
                    // contents.
                    if (is2D1B)
                    {
                        ((TextBox)controls.Find("BLIND_STATE", true)[0]).Text = registers["BLIND_STATE"].value.ToString();
                        ((TextBox)controls.Find("SLATS_STATE", true)[0]).Text = registers["SLATS_STATE"].value.ToString();
                        ((TextBox)controls.Find("BLIND_OFF_DELAY", true)[0]).Text = registers["BLIND_OFF_DELAY"].value.ToString();
                        ((TextBox)controls.Find("BLIND_UP_TIME", true)[0]).Text = registers["BLIND_UP_TIME"].value.ToString();
                        ((TextBox)controls.Find("BLIND_DOWN_TIME", true)[0]).Text = registers["BLIND_DOWN_TIME"].value.ToString();
                        ((TextBox)controls.Find("SLATS_OPENING_TIME", true)[0]).Text = registers["SLATS_OPENING_TIME"].value.ToString();
                        ((TextBox)controls.Find("SLATS_NUMBER_OF_STEPS", true)[0]).Text = registers["SLATS_NUMBER_OF_STEPS"].value.ToString();
                        ((CheckBox)controls.Find("SLATS_BLOCKING_LOCAL", true)[0]).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["SLATS_BLOCKING_LOCAL"].value.ToString()));
                        // Bit 7 (mask 128) of the motor dip-switch register selects Shutter when
                        // set and Blind when clear. A null register counts as 0, so it shows
                        // Blind.
                        var isShutter = Convert.ToBoolean(Convert.ToUInt16(registers["DALI_1_DIPSWITCH_MOTOR"].value ?? (UInt16)0) & 128);
                        ((TextBox)controls.Find("BLIND_CONTROL_MODE", true)[0]).Text = isShutter ? "Shutter" : "Blind";
                    }
                    #endregion
                    // Ends the motor page.
                    break;
                // Sensor inputs page, covering noOfSI inputs named with 0-based indices.
                case 3:
                    #region Sensors Inputs
                    // Input i reads bit i of the shared SI_FLAG word for its LED. For example,
                    // SI_FLAG = 0x2 lights only SI1_FLAG.
                    for (int i = 0; i < noOfSI; i++)
                    {
                        ((LED)controls.Find(String.Format("SI{0}_FLAG", i), true)[0]).Active = Convert.ToBoolean((UInt16)(registers["SI_FLAG"].value ?? (UInt16)0) & (1 << i));
                        // Register value 5 selects combo index 0 and value 6 selects index 1. Any
                        // other value leaves the current selection untouched.
                        if (Convert.ToUInt16(registers[String.Format("SI{0}_PIR_TYPE", i)].value) == 5)
                        {
                            ((ComboBox)controls.Find(String.Format("SI{0}_PIR_TYPE", i), true)[0]).SelectedIndex = 0;
                        }
                        else if (Convert.ToUInt16(registers[String.Format("SI{0}_PIR_TYPE", i)].value) == 6)
                        {
                            ((ComboBox)controls.Find(String.Format("SI{0}_PIR_TYPE", i), true)[0]).SelectedIndex = 1;
                        }
                        ((CheckBox)controls.Find(String.Format("SI{0}_INPUT_BLOCKING", i), true)[0]).Checked = Convert.ToBoolean(Convert.ToUInt16(registers[String.Format("SI{0}_INPUT_BLOCKING", i)].value ?? (UInt16)0) & (1 << 3));
                        ((TextBox)controls.Find(String.Format("PIR{0}_OFF_DELAY", i), true)[0]).Text = registers[String.Format("PIR{0}_OFF_DELAY", i)].value.ToString();
                    }
                    ((LED)controls.Find("PIR0_STATUS", true)[0]).Active = Convert.ToBoolean(Convert.ToUInt16(registers["PIR_STATUS"].value ?? (UInt16)0) & (1 << 0));
                    ((LED)controls.Find("PIR1_STATUS", true)[0]).Active = Convert.ToBoolean(Convert.ToUInt16(registers["PIR_STATUS"].value ?? (UInt16)0) & (1 << 1));
                    ((TextBox)controls.Find("SI0_CONTROL_MODE", true)[0]).Text = ((Convert.ToUInt32(registers["SI_CONTROL_MODE"].value) & (1 << 2)) == (1 << 2)) ? "DALI 1 + DALI 2" : "DALI 1 Only";
                    ((TextBox)controls.Find("SI1_CONTROL_MODE", true)[0]).Text = ((Convert.ToUInt32(registers["SI_CONTROL_MODE"].value) & (1 << 4)) == (1 << 4)) ? "DALI 1 + DALI 2" : "DALI 2 Only";
                    #endregion
                    // Ends the sensor page. The two PIR status LEDs above read bits 0 and 1 of
                    // PIR_STATUS. SI0 control mode reads bit 2 and SI1 reads bit 4 of
                    // SI_CONTROL_MODE.
                    break;
                // Digital inputs page. Controls are named from 1 to noOfDI, and each reads one bit
                // from shared state and blocking words.
                case 4:
                    #region Digital Inputs
                    // The loop index is 1-based while the bits are 0-based, so DI1 reads bit 0 and
                    // DI2 reads bit 1.
                    for (int i = 1; i <= noOfDI; i++)
                    {
                        ((LED)controls.Find(String.Format("DI{0}_STATE", i), true)[0]).Active = Convert.ToBoolean((UInt16)(registers["DIGITAL_INPUT"].value ?? (UInt16)0) & (1 << (i - 1)));
                        ((CheckBox)controls.Find(String.Format("DI{0}_INPUT_BLOCKING", i), true)[0]).Checked = Convert.ToBoolean(Convert.ToUInt16(registers["DIGITAL_INPUT_BLOCKING"].value ?? (UInt16)0) & (1 << (i - 1)));
                    }
                    ((TextBox)controls.Find("DI1_CONTROL_MODE", true)[0]).Text = ((Convert.ToUInt32(registers["DIGITAL_INPUT_CONTROL_MODE"].value) & (1 << 1)) == (1 << 1)) ? "DALI 1 + DALI 2" : "DALI 1 Only";
                    ((TextBox)controls.Find("DI2_CONTROL_MODE", true)[0]).Text = ((Convert.ToUInt32(registers["DIGITAL_INPUT_CONTROL_MODE"].value) & (1 << 3)) == (1 << 3)) ? "DALI 1 + DALI 2" : "DALI 2 Only";
                    // Bit 4 of each input's dimming register is shown inverted, so a clear bit
                    // checks the box. DI1 control mode reads bit 1 and DI2 reads bit 3 of the
                    // shared control-mode register.
                    var val = Convert.ToBoolean(Convert.ToUInt16(registers["DI1_DIMMING"].value ?? (UInt16)0) & (1 << 4));
                    ((CheckBox)controls.Find("DI1_DIMMING", true)[0]).Checked = !val;
                    // val is reused for the second input's dimming bit, again bit 4 shown
                    // inverted.
                    val = Convert.ToBoolean(Convert.ToUInt16(registers["DI2_DIMMING"].value ?? (UInt16)0) & (1 << 4));
                    ((CheckBox)controls.Find("DI2_DIMMING", true)[0]).Checked = !val;
                    #endregion
                    // Ends the digital inputs page.
                    break;
                // Digital outputs page: one LED per output plus the watchdog value.
                case 5:
                    #region Digital Outputs
                    // Output i reads bit i of DIGITAL_OUTPUT, but its control name is 1-based. For
                    // example, DO1_STATE shows bit 0.
                    for (int i = 0; i < noOfDO; i++)
                    {
                        ((LED)controls.Find(String.Format("DO{0}_STATE", (i + 1)), true)[0]).Active = Convert.ToBoolean((UInt16)(registers["DIGITAL_OUTPUT"].value ?? (UInt16)0) & (1 << i));
                    }
                    ((TextBox)controls.Find("WATCHDOG", true)[0]).Text = registers["WATCHDOG"].value.ToString();
                    #endregion
                    // Ends the digital outputs page.
                    break;
                // Communication settings page. It decodes the configuration dip switch into a
                // baud-rate text and a protocol name, then fills the counters and identity fields.
                case 6:
                    #region MODBUS Settings
                    // Without the dip-switch value, the baud text falls back to BOUD_RATE × 10 and
                    // the protocol box is left unchanged.
                    if (registers["CFG_DIP_SWITCH"].value != null)
                    {
                        // A direct cast, so the stored value must be a boxed UInt16 or the cast
                        // throws.
                        UInt16 boudDipSwitchConfig = (UInt16)registers["CFG_DIP_SWITCH"].value;

                        // The low three bits choose the baud-rate text. A value of 0 falls through
                        // to the default, which shows the BOUD_RATE register.
                        switch (boudDipSwitchConfig & 0x0007)
                        {
                            // Dip-switch code 1.
                            case 1:
                                ((TextBox)controls.Find("actualBaudrate", true)[0]).Text = "19200 baud";
                                break;
                            // Dip-switch code 2.
                            case 2:
                                ((TextBox)controls.Find("actualBaudrate", true)[0]).Text = "4800 baud";
                                break;
                            // Dip-switch code 3.
                            case 3:
                                ((TextBox)controls.Find("actualBaudrate", true)[0]).Text = "57600 baud";
                                break;
                            // Dip-switch code 4.
                            case 4:
                                ((TextBox)controls.Find("actualBaudrate", true)[0]).Text = "76800 baud";
                                break;
                            // Dip-switch code 5.
                            case 5:
                                ((TextBox)controls.Find("actualBaudrate", true)[0]).Text = "38400 baud";
                                break;
                            // Dip-switch code 6.
                            case 6:
                                ((TextBox)controls.Find("actualBaudrate", true)[0]).Text = "9600 baud";
                                break;
                            // Dip-switch code 7.
                            case 7:
                                ((TextBox)controls.Find("actualBaudrate", true)[0]).Text = "115200 baud";
                                break;
                            // Code 0 shows ten times the baud register. For example, a register
                            // value of 960 displays "9600 baud".
                            default:
                                ((TextBox)controls.Find("actualBaudrate", true)[0]).Text = ((UInt16)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                                break;
                        }
                        // Cleared on every refresh in which the dip switch is present. It is not
                        // set to true anywhere in this method.
                        isBacNetSlave = false;
                        // Filled by the switch below. The empty start value is always replaced,
                        // because the switch has a default case.
                        string protocolValue = "";
                        // Bits 3 and 4 select the protocol. For example, 0x10 gives (0x10 >> 3) &
                        // 3 = 2, which shows Modbus ASCII.
                        switch ((boudDipSwitchConfig >> 3) & 0x0003)
                        {
                            // Code 0.
                            case 0:
                                // Shown when both bits are clear.
                                protocolValue = "Modbus RTU";
                                break;
                            // Code 2 means bit 4 set and bit 3 clear.
                            case 2:
                                // Shown for code 2 only.
                                protocolValue = "Modbus ASCII";
                                break;
                            // Codes 1 and 3.
                            default:
                                // Shown for codes 1 and 3.
                                protocolValue = "Unknown";
                                break;
                        }
                        ((TextBox)controls.Find("ProtocolType", true)[0]).Text = protocolValue;
                    }
                    else
                        ((TextBox)controls.Find("actualBaudrate", true)[0]).Text = ((UInt16)registers["BOUD_RATE"].value * 10).ToString() + " baud";
                    // Another direct cast, so the stored value must be a boxed UInt32.
                    UInt32 liveTime = (UInt32)registers["LIVE_TIME"].value;
                    // The value is taken as seconds. For example, 90061 becomes a span that prints
                    // as "1.01:01:01".
                    TimeSpan spanLiveTime = TimeSpan.FromSeconds(liveTime);
                    ((TextBox)controls.Find("LIVE_TIME", true)[0]).Text = spanLiveTime.ToString();
                    // Only the high byte is kept, then split into tens and units. For example,
                    // 0x2300 gives 35, which is displayed as "3.5".
                    int firmwareVersion = ((((UInt16)registers["FIRMWARE_VERSION"].value & 0xFF00) >> 8));
                    ((Label)controls.Find("FIRMWARE_VERSION", true)[0]).Text = String.Format("{0}.{1}", firmwareVersion / 10, firmwareVersion % 10);
                    ((TextBox)controls.Find("MODBUS_ADDRESS", true)[0]).Text = registers["MODBUS_ADDRESS"].value.ToString();
                    ((TextBox)controls.Find("baudrate", true)[0]).Text = ((UInt16)registers["BOUD_RATE"].value).ToString();
                    ((TextBox)controls.Find("response", true)[0]).Text = ((UInt16)registers["REPLY_DELAY"].value).ToString();
                    ((TextBox)controls.Find("RECEIVED_MESSAGES", true)[0]).Text = registers["RECEIVED_MESSAGES"].value.ToString();
                    ((TextBox)controls.Find("ERROR_MESSAGES", true)[0]).Text = registers["ERROR_MESSAGES"].value.ToString();
                    ((TextBox)controls.Find("SENT_MESSAGES", true)[0]).Text = registers["SENT_MESSAGES"].value.ToString();
                    #endregion
                    // Ends the communication page.
                    break;
            }
            // Lowered only after the selected page has been written. If any step above throws,
            // this line is never reached.
            silentUpdate = false;
        }
    }
}
