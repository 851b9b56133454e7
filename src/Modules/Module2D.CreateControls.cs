/*
 * Builds the module's whole user interface in one pass: a TabControl with pages for the two
 * lighting (DALI) networks, LLC, PIR sensors, LUX sensors, switches, digital outputs and RS485
 * settings, then hands it to addControl. Each editable control's Name matters because handlers
 * look controls or registers up by that name, either directly or by cutting an index out of it.
 * Edits flow into the shared registers dictionary: focus usually marks a register Blocked, and a
 * committed edit stores the new value with status Changed. Every handler that writes a register
 * first checks silentUpdate, so programmatic refreshes update captions without producing register
 * writes. Buttons call sendHighToDevice with a register name and a number, and the RS485 page's
 * reload button can run readWriteWorker and then reloadModule.
 */
using SFAR.LED;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MixConfigurator.Modules {
	public partial class Module2D : Module {

		/// <summary>
		/// Builds every control once and wires all event handlers; it returns nothing and only
		/// takes effect when addControl attaches the finished TabControl at the very end. Names
		/// given here (for example DALI_1_BALLAST_3_SETPOINT, LLC_ZONE_COUNT, baudrateLbl,
		/// reloadSettings) form the contract with the rest of the partial class and with the
		/// lookups inside the handlers below, so renaming any of them changes which register or
		/// control is reached.
		/// </summary>
		protected void createControls () {

			// Runs before any control is built, so whatever container it prepares already exists
			// when addControl is called at the end of this method.
			createPanel ();

			// Filled with one tab page per block below; pages appear in the order they are added,
			// so moving a block reorders the tabs and shifts the index stored in currentPage.
			TabControl tc = new TabControl ();
			tc.Name = "TabControl";
			tc.Dock = DockStyle.Fill;
			// Keeps currentPage equal to the selected tab index on every change, for example 2
			// when the LLC page is shown, since that is the third page added.
			tc.SelectedIndexChanged += delegate (object a, EventArgs b) {
				currentPage = ((TabControl) a).SelectedIndex;
			};
			// Row counter shared by the Lighting 1, Lighting 2 and PIR pages and only reset on the
			// RS485 page. Traced: Lighting 1 uses rows 0, 1 and 2 and leaves cur at 3; Lighting 2
			// uses rows 3, 4 and 5 and leaves it at 6; the PIR header row is then 6 and sensor
			// rows start at 7. Each of those rows lands in a different small panel, so the
			// shifting numbers only change which row index each panel uses.
			int cur = 0;

			// A single variable reused for almost every caption label: each assignment creates a
			// new Label that its panel keeps, so reassigning the variable never removes an earlier
			// label from the form.
			Label somethingsomething;
			{
				// Lighting 1 page; AutoScroll is needed because the DALI block below, with its 16
				// ballast rows, is taller than a typical window.
				TabPage tp = new Widgets.Components.FocusableTabPage ();
				tp.Name = "tpLIGHTING1";
				tp.Text = "Lighting 1";
				tp.AutoScroll = true;
				tc.TabPages.Add (tp);

				// Outer grid for the page: the mode panel goes to row 0, the digital control panel
				// to row 1 and the DALI network panel to row 2 of this grid.
				TableLayoutPanel tm = new Widgets.Components.FocusableTableLayoutPanel ();
				tm.Name = "tlpLIGHTING1";
				tm.AutoSize = true;
				tm.ColumnCount = 3;
				// Each column and row gets an AutoSize style so cells size to their content; the
				// loops run over ColumnCount and RowCount, so changing either count keeps the
				// styles in step.
				for (int i = 0; i < tm.ColumnCount; i++) tm.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
				tm.Padding = new Padding (10);
				tm.Location = new Point (0, 0);
				tm.RowCount = 20;
				for (int i = 0; i < tm.RowCount; i++) tm.RowStyles.Add (new RowStyle (SizeType.AutoSize));

				{
					#region upSmall

					// Small panel holding just the Lighting Mode caption and its value box.
					TableLayoutPanel lighting1UpSmall = new Widgets.Components.FocusableTableLayoutPanel ();
					lighting1UpSmall.Name = "tlpLIGHTING_UP_SMALL";
					lighting1UpSmall.AutoSize = true;
					lighting1UpSmall.ColumnCount = 3;
					for (int i = 0; i < lighting1UpSmall.ColumnCount; i++) lighting1UpSmall.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
					lighting1UpSmall.Padding = new Padding (10);
					lighting1UpSmall.Location = new Point (0, 0);
					lighting1UpSmall.RowCount = 20;
					for (int i = 0; i < lighting1UpSmall.RowCount; i++) lighting1UpSmall.RowStyles.Add (new RowStyle (SizeType.AutoSize));

					somethingsomething = new Label ();
					somethingsomething.AutoSize = true;
					somethingsomething.Anchor = AnchorStyles.Right;
					somethingsomething.Text = "Lighting Mode";
					somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
					lighting1UpSmall.Controls.Add (somethingsomething, 0, cur);
					{
						// Display only: ReadOnly and no handlers, so its text is only changed by
						// code elsewhere that finds it by the name LIGHTING_1_MODE.
						TextBox modeTextBox = new Widgets.Components.BackColorChangingTextBox ();
						modeTextBox.AutoSize = true;
						modeTextBox.Anchor = AnchorStyles.Right;
						modeTextBox.Name = "LIGHTING_1_MODE";
						modeTextBox.Text = LUX_SENSOR_DEFAULT_VALUE;
						modeTextBox.ReadOnly = true;
						// Advances cur from 0 to 1, so the next panel's caption starts one row
						// lower; the value box spans columns 1 and 2.
						lighting1UpSmall.Controls.Add (modeTextBox, 1, cur++);
						lighting1UpSmall.SetColumnSpan (modeTextBox, 2);
					}
					tm.Controls.Add (lighting1UpSmall, 0, 0);

					#endregion
				}

				{
					#region upDigital

					// Four-column panel for the status LED and the ON and OFF buttons; its caption
					// takes row 1 of this panel and the controls row 2 (cur values 1 and 2).
					TableLayoutPanel lighting1UpDigital = new Widgets.Components.FocusableTableLayoutPanel ();
					lighting1UpDigital.Name = "LIGHTING_1_DIGITAL_CONTROLS";
					lighting1UpDigital.AutoSize = true;
					lighting1UpDigital.ColumnCount = 4;
					for (int i = 0; i < lighting1UpDigital.ColumnCount; i++) lighting1UpDigital.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
					lighting1UpDigital.Padding = new Padding (10);
					lighting1UpDigital.Location = new Point (0, 0);
					lighting1UpDigital.RowCount = 20;
					for (int i = 0; i < lighting1UpDigital.RowCount; i++) lighting1UpDigital.RowStyles.Add (new RowStyle (SizeType.AutoSize));

					somethingsomething = new Label ();
					somethingsomething.AutoSize = true;
					somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					somethingsomething.Text = "Digital Lighting Control";
					somethingsomething.Name = "DIGITAL_LIGHTING_CONTROL_1";
					somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
					// Post-increment puts the caption in row 1 and leaves cur at 2 for the LED and
					// both buttons, which share that row.
					lighting1UpDigital.Controls.Add (somethingsomething, 0, cur++);

					{
						// Status indicator with no handler; it is reached by its name from code
						// elsewhere.
						LED led = new LED ();
						led.Name = "LIGHTING_1_CURRENT_STATUS_LED";
						led.ColorOn = Color.LimeGreen;
						led.Anchor = AnchorStyles.None;

						lighting1UpDigital.Controls.Add (led, 0, cur);
					}
					{
						Button someButton = new Button ();
						someButton.AutoSize = true;
						someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						someButton.Name = "DALI_1_LIGHTING_ON";
						someButton.Text = "Lighting 1 ON";
						// Passes 1 to sendHighToDevice for the DALI_1_COIL_REG_2 register; the
						// other buttons in this group pass 2 (OFF), 11 (ballast reset), 12 to 15
						// (discovery and delete actions), so each button is told apart only by
						// this number.
						someButton.Click += delegate (object s, EventArgs e) {
							sendHighToDevice (true, "DALI_1_COIL_REG_2", 1);
						};
						lighting1UpDigital.Controls.Add (someButton, 1, cur);
					}
					{
						Button someButton = new Button ();
						someButton.AutoSize = true;
						someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						someButton.Name = "DALI_1_LIGHTING_OFF";
						someButton.Text = "Lighting 1 OFF";
						someButton.Click += delegate (object s, EventArgs e) {
							sendHighToDevice (true, "DALI_1_COIL_REG_2", 2);
						};
						// The post-increment here moves cur to 3, which is the first row Lighting
						// 2 uses in its own panels.
						lighting1UpDigital.Controls.Add (someButton, 2, cur++);
					}
					tm.Controls.Add (lighting1UpDigital, 0, 1);

					#endregion
				}

				{
					#region downSmall

					// Three-column panel that only holds the DALI 1 group box, added at the end of
					// this block with a span of two columns.
					TableLayoutPanel lighting1DownSmall = new Widgets.Components.FocusableTableLayoutPanel ();
					lighting1DownSmall.Name = "tlpLIGHTING_DOWN_1";
					lighting1DownSmall.AutoSize = true;
					lighting1DownSmall.ColumnCount = 3;
					for (int i = 0; i < lighting1DownSmall.ColumnCount; i++) lighting1DownSmall.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
					lighting1DownSmall.Padding = new Padding (10);
					lighting1DownSmall.Location = new Point (0, 0);
					lighting1DownSmall.RowCount = 20;
					for (int i = 0; i < lighting1DownSmall.RowCount; i++) lighting1DownSmall.RowStyles.Add (new RowStyle (SizeType.AutoSize));

					// Frame for the whole DALI 1 network grid; the inner grid is placed inside it
					// at offset (10, 15), below the caption text.
					GroupBox dali1NetworkGb = new GroupBox ();
					dali1NetworkGb.AutoSize = true;
					dali1NetworkGb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					dali1NetworkGb.Name = "lighting1GroupBox";
					dali1NetworkGb.Text = "DALI 1 Network";

					{
						// Six columns because the ballast table needs address, actual level,
						// setpoint, minimum, maximum and blink; the sections above and below it
						// only use columns 0 to 2.
						TableLayoutPanel dali1NetworkLayout = new Widgets.Components.FocusableTableLayoutPanel ();
						dali1NetworkLayout.Name = "tlpDali1Network";
						dali1NetworkLayout.AutoSize = true;
						dali1NetworkLayout.ColumnCount = 6;
						for (int i = 0; i < dali1NetworkLayout.ColumnCount; i++) dali1NetworkLayout.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
						dali1NetworkLayout.Padding = new Padding (10);
						dali1NetworkLayout.Location = new Point (0, 0);
						dali1NetworkLayout.RowCount = 20;
						for (int i = 0; i < dali1NetworkLayout.RowCount; i++) dali1NetworkLayout.RowStyles.Add (new RowStyle (SizeType.AutoSize));

						// Row counter local to this grid. Traced: Switch 0, Switch Type 1, Switch
						// Control 2, spacer 3, Ballasts Discovery 4, rows 5 to 10 for the
						// discovery items, spacer 11, Ballasts Control 12, ON/OFF 13, Dimming 14,
						// spacer 15, ballast header 16, ballasts 17 to 32, then the configuration
						// and statistics sections from row 33 to 44.
						int curIn = 0;
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Switch";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						// Section captions are added with a post-increment and span two columns,
						// so the item rows start on the next row.
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Switch Type";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							// Read-only display filled by code elsewhere; it starts with
							// LUX_SENSOR_DEFAULT_VALUE like the other not-yet-read fields.
							TextBox switchType = new Widgets.Components.BackColorChangingTextBox ();
							switchType.AutoSize = true;
							switchType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							switchType.Name = "DALI_1_SWITCH_TYPE";
							switchType.Text = LUX_SENSOR_DEFAULT_VALUE;
							switchType.ReadOnly = true;

							dali1NetworkLayout.Controls.Add (switchType, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Switch Control";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox switchControl = new Widgets.Components.BackColorChangingTextBox ();
							switchControl.AutoSize = true;
							switchControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							switchControl.Name = "DALI_1_SWITCH_CONTROL";
							switchControl.Text = LUX_SENSOR_DEFAULT_VALUE;
							switchControl.ReadOnly = true;

							dali1NetworkLayout.Controls.Add (switchControl, 1, curIn++);
						}

						// Label with no text used only as a vertical gap between sections; it
						// still consumes one row through curIn++.
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballasts Discovery";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Number Of Ballasts Discovered";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							// Read-only counters for discovery, shown as "0" until code elsewhere
							// writes them by name.
							TextBox PiroxMot1TwoTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1TwoTextBox.AutoSize = true;
							PiroxMot1TwoTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1TwoTextBox.Name = "DALI_1_NUMBER_OF_BALLASTS_DISCOVERED";
							PiroxMot1TwoTextBox.Text = "0";
							PiroxMot1TwoTextBox.ReadOnly = true;

							dali1NetworkLayout.Controls.Add (PiroxMot1TwoTextBox, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Discovery Progress";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox PiroxMot1TwoTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1TwoTextBox.AutoSize = true;
							PiroxMot1TwoTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1TwoTextBox.Name = "DALI_1_DISCOVERY_PROGRESS";
							PiroxMot1TwoTextBox.Text = "0";
							PiroxMot1TwoTextBox.ReadOnly = true;

							dali1NetworkLayout.Controls.Add (PiroxMot1TwoTextBox, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Discovery New";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							Button someButton = new Button ();
							someButton.AutoSize = true;
							someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							someButton.Name = "DALI_1_DISCOVERY_NEW";
							someButton.Text = "Discovery New";
							// Discovery New sends 12; Discovery Replace, Discovery Add and Delete
							// Short Addresses below send 13, 14 and 15 to the same register.
							someButton.Click += delegate (object s, EventArgs e) {
								sendHighToDevice (true, "DALI_1_COIL_REG_2", 12);
							};
							dali1NetworkLayout.Controls.Add (someButton, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Discovery Replace";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							Button someButton = new Button ();
							someButton.AutoSize = true;
							someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							someButton.Name = "DALI_1_DISCOVERY_REPLACE";
							someButton.Text = "Discovery Replace";
							someButton.Click += delegate (object s, EventArgs e) {
								sendHighToDevice (true, "DALI_1_COIL_REG_2", 13);
							};
							dali1NetworkLayout.Controls.Add (someButton, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Discovery Add";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							Button someButton = new Button ();
							someButton.AutoSize = true;
							someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							someButton.Name = "DALI_1_DISCOVERY_ADD";
							someButton.Text = "Discovery Add";
							someButton.Click += delegate (object s, EventArgs e) {
								sendHighToDevice (true, "DALI_1_COIL_REG_2", 14);
							};
							dali1NetworkLayout.Controls.Add (someButton, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Delete Short Addresses";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							Button someButton = new Button ();
							someButton.AutoSize = true;
							someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							someButton.Name = "DALI_1_DELETE_SHORT_ADDRESSES";
							someButton.Text = "Delete Short Addresses";
							someButton.Click += delegate (object s, EventArgs e) {
								sendHighToDevice (true, "DALI_1_COIL_REG_2", 15);
							};
							dali1NetworkLayout.Controls.Add (someButton, 1, curIn++);
						}

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballasts Control";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "ON/OFF State";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							// Indicator in column 1 of the ON/OFF row; the toggle beside it goes
							// in column 2 of the same row, and only the toggle's Add increments
							// curIn.
							LED onOffStatusLed = new LED ();
							onOffStatusLed.Name = "DALI_1_ON_OFF_STATUS_LED";
							onOffStatusLed.ColorOn = Color.LimeGreen;
							onOffStatusLed.Anchor = AnchorStyles.None;

							dali1NetworkLayout.Controls.Add (onOffStatusLed, 1, curIn);
						}
						{
							// Button-style toggle whose caption follows its checked state and
							// whose edits go into bit 0 of DALI_1_COIL_REG_2.
							CheckBox singleLightOnOff = new CheckBox ();
							singleLightOnOff.AutoSize = true;
							singleLightOnOff.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							singleLightOnOff.Name = "DALI_1_ON_OFF_STATE";
							singleLightOnOff.Appearance = Appearance.Button;
							singleLightOnOff.Text = "OFF";
							singleLightOnOff.TextAlign = ContentAlignment.MiddleCenter;
							// The caption is updated before the silentUpdate check, so a
							// programmatic change of Checked still shows ON or OFF correctly while
							// writing nothing.
							singleLightOnOff.CheckedChanged += delegate (object a, EventArgs b) {
								if (((CheckBox) a).Checked) {
									((CheckBox) a).Text = "ON";
								} else {
									((CheckBox) a).Text = "OFF";
								}
								if (silentUpdate) return;

								Control.ControlCollection controls = getControls().Controls;
								Reg reg = registers["DALI_1_COIL_REG_2"];
								// The register value is read through its string form, so whatever
								// type it holds must print as an integer.
								int regVal = Convert.ToInt32 (reg.value.ToString ());

								// The bit is inverted relative to the toggle: unchecked sets bit 0
								// and checked clears it. With regVal 6, unchecking gives 7 and
								// checking gives 6; with regVal 7, checking gives 6.
								if (!((CheckBox) a).Checked) {
									regVal |= 1 << 0;
								} else {
									regVal &= ~(1 << 0);
								}
								// Setting status to Changed marks the register for writing; the
								// edited Reg is then stored back under the same key so the
								// dictionary holds the new value and status.
								reg.value = regVal;
								reg.status = RegisterStatus.Changed;

								registers["DALI_1_COIL_REG_2"] = reg;
							};
							dali1NetworkLayout.Controls.Add (singleLightOnOff, 2, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Dimming State";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);

						{
							// Editable field whose focus handling is done by the shared
							// textBoxEnter and textBoxLeave handlers, like every other editable
							// numeric field on this page.
							TextBox broadcastSetpoint = new Widgets.Components.BackColorChangingTextBox ();
							broadcastSetpoint.AutoSize = true;
							broadcastSetpoint.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							broadcastSetpoint.Name = "DALI_1_BROADCAST_SETPOINT";
							broadcastSetpoint.Text = "0";
							broadcastSetpoint.Enter += textBoxEnter;
							broadcastSetpoint.Leave += textBoxLeave;

							dali1NetworkLayout.Controls.Add (broadcastSetpoint, 1, curIn);
						}
						// Range hint beside the field; it only informs the user, nothing here
						// checks the entered value against 0 to 254.
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						// The inner grid is attached to the group box before all its rows exist;
						// rows added afterwards still appear because they go into the same grid
						// object.
						dali1NetworkGb.Controls.Add (dali1NetworkLayout);
						dali1NetworkLayout.Location = new Point (10, 15);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);

						// Header row for the ballast table at curIn 16; curIn is not incremented
						// here because the loop addresses rows as curIn + 1 + j.
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballast Address";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Actual Level [0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 1, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Setpoint [0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 2, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Minimum [0-253]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 3, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Maximum [1-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 4, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Blink";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 5, curIn);

						// Builds 16 ballast rows, j from 0 to 15, at rows curIn + 1 + j, so
						// ballast 0 lands on row 17 and ballast 15 on row 32.
						for (int j = 0; j <= 15; j++) {
							somethingsomething = new Label ();
							somethingsomething.AutoSize = true;
							somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							somethingsomething.Text = j.ToString ();
							somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
							dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn + 1 + j);

							TextBox ballastStatus = new Widgets.Components.BackColorChangingTextBox ();
							ballastStatus.AutoSize = true;
							ballastStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							// Names follow DALI_1_BALLAST_{j}_{FIELD}; the blink handler below
							// relies on the index being the fourth underscore-separated part.
							ballastStatus.Name = $"DALI_1_BALLAST_{j}_STATUS";
							ballastStatus.Text = "0";
							ballastStatus.ReadOnly = true;
							dali1NetworkLayout.Controls.Add (ballastStatus, 1, curIn + 1 + j);

							TextBox ballastSetpoint = new Widgets.Components.BackColorChangingTextBox ();
							ballastSetpoint.AutoSize = true;
							ballastSetpoint.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							ballastSetpoint.Name = $"DALI_1_BALLAST_{j}_SETPOINT";
							ballastSetpoint.Text = "0";
							ballastSetpoint.Enter += textBoxEnter;
							ballastSetpoint.Leave += textBoxLeave;
							dali1NetworkLayout.Controls.Add (ballastSetpoint, 2, curIn + 1 + j);

							TextBox ballastMinimum = new Widgets.Components.BackColorChangingTextBox ();
							ballastMinimum.AutoSize = true;
							ballastMinimum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							ballastMinimum.Name = $"DALI_1_BALLAST_{j}_MINIMUM";
							ballastMinimum.Text = "0";
							ballastMinimum.Enter += textBoxEnter;
							ballastMinimum.Leave += textBoxLeave;
							dali1NetworkLayout.Controls.Add (ballastMinimum, 3, curIn + 1 + j);

							TextBox ballastMaximum = new Widgets.Components.BackColorChangingTextBox ();
							ballastMaximum.AutoSize = true;
							ballastMaximum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							ballastMaximum.Name = $"DALI_1_BALLAST_{j}_MAXIMUM";
							ballastMaximum.Text = "0";
							ballastMaximum.Enter += textBoxEnter;
							ballastMaximum.Leave += textBoxLeave;
							dali1NetworkLayout.Controls.Add (ballastMaximum, 4, curIn + 1 + j);

							// One combo per ballast, but all 16 share the single
							// DALI_1_BALLAST_BLINK register, one bit per ballast.
							ComboBox ballastBlink = new ComboBox ();
							ballastBlink.AutoSize = true;
							ballastBlink.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							ballastBlink.Name = $"DALI_1_BALLAST_{j}_BLINK";
							ballastBlink.Items.AddRange (new [] { "OFF", "ON" });
							// Selected before the handlers are attached, so building the form does
							// not run SelectedIndexChanged and writes nothing to the register.
							ballastBlink.SelectedIndex = 0;
							// Focusing any blink combo marks the shared blink register Blocked.
							ballastBlink.Enter += delegate (object s, EventArgs e) {
								// for the duration of the wait: block the register
								Module.Reg reg = registers["DALI_1_BALLAST_BLINK"];
								reg.status = Module.RegisterStatus.Blocked;
								registers["DALI_1_BALLAST_BLINK"] = reg;
							};
							// Turns the combo's choice into one bit of the shared register: index
							// 0 (OFF) clears bit j and index 1 (ON) sets it.
							ballastBlink.SelectedIndexChanged += delegate (object s, EventArgs e) {
								if (silentUpdate) {return;;}
								// The lambda captures the loop variable j, which is one variable
								// for all iterations and holds 16 once the loop ends, so the index
								// is re-read from the name instead:
								// "DALI_1_BALLAST_7_BLINK".Split('_')[3] is "7".
								j = Convert.ToInt32 (((ComboBox) s).Name.Split ('_') [3]);
								Module.Reg reg = registers["DALI_1_BALLAST_BLINK"];
								int regVal = Convert.ToInt32 (reg.value.ToString ());

								// Example for ballast 7 with register value 3: ON gives 3 | 128 =
								// 131, OFF afterwards gives 131 & ~128 = 3.
								if (((ComboBox) s).SelectedIndex != 0) {
									regVal |= 1 << j;
								} else {
									regVal &= ~(1 << j);
								}
								reg.status = Module.RegisterStatus.Changed;
								reg.value = regVal;
								registers["DALI_1_BALLAST_BLINK"] = reg;
							};
							// Marking the wheel event handled keeps the mouse wheel from changing
							// the selection when the user scrolls over the combo.
							ballastBlink.MouseWheel += delegate (object s, MouseEventArgs e) {
								((HandledMouseEventArgs) e).Handled = true;
							};
							dali1NetworkLayout.Controls.Add (ballastBlink, 5, curIn + 1 + j);
						}

						// Skips the header row and the 16 ballast rows: 16 + 17 = 33, the first
						// free row after ballast 15 on row 32.
						curIn += 17;
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballasts Configurations";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Fade Rate";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							// Fade rate hint reads [1-15] while fade time below reads [0-15]; like
							// the other hints these are labels only.
							TextBox fadeRate = new Widgets.Components.BackColorChangingTextBox ();
							fadeRate.AutoSize = true;
							fadeRate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							fadeRate.Name = "DALI_1_FADE_RATE";
							fadeRate.Text = "0";
							fadeRate.Enter += textBoxEnter;
							fadeRate.Leave += textBoxLeave;

							dali1NetworkLayout.Controls.Add (fadeRate, 1, curIn);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[1-15]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Fade Time";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox singleLightOn = new Widgets.Components.BackColorChangingTextBox ();
							singleLightOn.AutoSize = true;
							singleLightOn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							singleLightOn.Name = "DALI_1_FADE_TIME";
							singleLightOn.Text = "0";
							singleLightOn.Enter += textBoxEnter;
							singleLightOn.Leave += textBoxLeave;

							dali1NetworkLayout.Controls.Add (singleLightOn, 1, curIn);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[0-15]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Power On Level";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox singleLightOn = new Widgets.Components.BackColorChangingTextBox ();
							singleLightOn.AutoSize = true;
							singleLightOn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							singleLightOn.Name = "DALI_1_POWER_ON_LEVEL";
							singleLightOn.Text = "0";
							singleLightOn.Enter += textBoxEnter;
							singleLightOn.Leave += textBoxLeave;

							dali1NetworkLayout.Controls.Add (singleLightOn, 1, curIn);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "System Failure Level";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox singleLightOn = new Widgets.Components.BackColorChangingTextBox ();
							singleLightOn.AutoSize = true;
							singleLightOn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							singleLightOn.Name = "DALI_1_SYSTEM_FAILURE_LEVEL";
							singleLightOn.Text = "0";
							singleLightOn.Enter += textBoxEnter;
							singleLightOn.Leave += textBoxLeave;

							dali1NetworkLayout.Controls.Add (singleLightOn, 1, curIn);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballasts Reset";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							// Sends 11 to DALI_1_COIL_REG_2.
							Button dali1ReplaceConfigurationButton = new Button ();
							dali1ReplaceConfigurationButton.AutoSize = true;
							dali1ReplaceConfigurationButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							dali1ReplaceConfigurationButton.Name = "DALI_1_BALLASTS_RESET";
							dali1ReplaceConfigurationButton.Text = "Ballasts Reset";
							dali1ReplaceConfigurationButton.Click += delegate (object s, EventArgs e) {
								sendHighToDevice (true, "DALI_1_COIL_REG_2", 11);
							};

							dali1NetworkLayout.Controls.Add (dali1ReplaceConfigurationButton, 1, curIn++);
						}

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Statistics";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali1NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Received Frames";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							// Frame counters shown read-only; the error field is named
							// DALI_1_ERORR_FRAMES, and code that finds it by name must use that
							// exact spelling.
							TextBox PiroxMot1OneTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1OneTextBox.AutoSize = true;
							PiroxMot1OneTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1OneTextBox.Name = "DALI_1_RECEIVED_FRAMES";
							PiroxMot1OneTextBox.Text = "0";
							PiroxMot1OneTextBox.ReadOnly = true;

							dali1NetworkLayout.Controls.Add (PiroxMot1OneTextBox, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Error Frames";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox PiroxMot1ThreeTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1ThreeTextBox.AutoSize = true;
							PiroxMot1ThreeTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1ThreeTextBox.Name = "DALI_1_ERORR_FRAMES";
							PiroxMot1ThreeTextBox.Text = "0";
							PiroxMot1ThreeTextBox.ReadOnly = true;

							dali1NetworkLayout.Controls.Add (PiroxMot1ThreeTextBox, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Transmitted Frames";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali1NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox PiroxMot1FourTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1FourTextBox.AutoSize = true;
							PiroxMot1FourTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1FourTextBox.Name = "DALI_1_TRANSMITTED_FRAMES";
							PiroxMot1FourTextBox.Text = "0";
							PiroxMot1FourTextBox.ReadOnly = true;

							dali1NetworkLayout.Controls.Add (PiroxMot1FourTextBox, 1, curIn++);
						}
					}


					// Added without a cell position, so the group box takes the next free cell of
					// the panel and then spans two columns.
					lighting1DownSmall.Controls.Add (dali1NetworkGb);
					lighting1DownSmall.SetColumnSpan (dali1NetworkGb, 2);
					#endregion
					tm.Controls.Add (lighting1DownSmall, 0, 2);
				}
				// The outer grid is attached to the tab page last, after all three sub-panels were
				// placed in it.
				tp.Controls.Add (tm);
			}

			{
				// Lighting 2 page: the same layout as Lighting 1, with DALI_2 and LIGHTING_2 names
				// and DALI_2_COIL_REG_2 or DALI_2_BALLAST_BLINK as registers.
				TabPage tp = new Widgets.Components.FocusableTabPage ();
				tp.Name = "tpLIGHTING2";
				tp.Text = "Lighting 2";
				tp.AutoScroll = true;
				tc.TabPages.Add (tp);

				TableLayoutPanel tlpLighting2 = new Widgets.Components.FocusableTableLayoutPanel ();
				tlpLighting2.Name = "tlpLIGHTING2";
				tlpLighting2.AutoSize = true;
				tlpLighting2.ColumnCount = 3;
				for (int i = 0; i < tlpLighting2.ColumnCount; i++) tlpLighting2.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
				tlpLighting2.Padding = new Padding (10);
				tlpLighting2.Location = new Point (0, 0);
				tlpLighting2.RowCount = 20;
				for (int i = 0; i < tlpLighting2.RowCount; i++) tlpLighting2.RowStyles.Add (new RowStyle (SizeType.AutoSize));

				{
					#region upSmall

					// The local names repeat the Lighting 1 ones because each block has its own
					// scope; only the Name strings decide what handlers and lookups reach.
					TableLayoutPanel lighting1UpSmall = new Widgets.Components.FocusableTableLayoutPanel ();
					lighting1UpSmall.Name = "tlpLIGHTING_UP_SMALL2";
					lighting1UpSmall.AutoSize = true;
					lighting1UpSmall.ColumnCount = 3;
					for (int i = 0; i < lighting1UpSmall.ColumnCount; i++) lighting1UpSmall.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
					lighting1UpSmall.Padding = new Padding (10);
					lighting1UpSmall.Location = new Point (0, 0);
					lighting1UpSmall.RowCount = 20;
					for (int i = 0; i < lighting1UpSmall.RowCount; i++) lighting1UpSmall.RowStyles.Add (new RowStyle (SizeType.AutoSize));

					somethingsomething = new Label ();
					somethingsomething.AutoSize = true;
					somethingsomething.Anchor = AnchorStyles.Right;
					somethingsomething.Text = "Lighting Mode";
					somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
					// cur is 3 here, carried over from Lighting 1, so this caption uses row 3, the
					// digital caption row 4 and the LED and buttons row 5, leaving cur at 6.
					lighting1UpSmall.Controls.Add (somethingsomething, 0, cur);
					{
						TextBox modeTextBox = new Widgets.Components.BackColorChangingTextBox ();
						modeTextBox.AutoSize = true;
						modeTextBox.Anchor = AnchorStyles.Right;
						modeTextBox.Name = "LIGHTING_2_MODE";
						modeTextBox.Text = LUX_SENSOR_DEFAULT_VALUE;
						modeTextBox.ReadOnly = true;
						lighting1UpSmall.Controls.Add (modeTextBox, 1, cur++);
						lighting1UpSmall.SetColumnSpan (modeTextBox, 2);
					}
					tlpLighting2.Controls.Add (lighting1UpSmall, 0, 0);

					#endregion
				}

				{
					#region upDigital

					TableLayoutPanel lighting1UpDigital = new Widgets.Components.FocusableTableLayoutPanel ();
					lighting1UpDigital.Name = "LIGHTING_2_DIGITAL_CONTROLS";
					lighting1UpDigital.AutoSize = true;
					lighting1UpDigital.ColumnCount = 4;
					for (int i = 0; i < lighting1UpDigital.ColumnCount; i++) lighting1UpDigital.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
					lighting1UpDigital.Padding = new Padding (10);
					lighting1UpDigital.Location = new Point (0, 0);
					lighting1UpDigital.RowCount = 20;
					for (int i = 0; i < lighting1UpDigital.RowCount; i++) lighting1UpDigital.RowStyles.Add (new RowStyle (SizeType.AutoSize));

					somethingsomething = new Label ();
					somethingsomething.AutoSize = true;
					somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					somethingsomething.Text = "Digital Lighting Control";
					somethingsomething.Name = "DIGITAL_LIGHTING_CONTROL_2";
					somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
					lighting1UpDigital.Controls.Add (somethingsomething, 0, cur++);

					{
						LED led = new LED ();
						led.Name = "LIGHTING_2_CURRENT_STATUS_LED";
						led.ColorOn = Color.LimeGreen;
						led.Anchor = AnchorStyles.None;

						lighting1UpDigital.Controls.Add (led, 0, cur);
					}
					{
						Button someButton = new Button ();
						someButton.AutoSize = true;
						someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						someButton.Name = "DALI_2_LIGHTING_ON";
						someButton.Text = "Lighting 2 ON";
						someButton.Click += delegate (object s, EventArgs e) {
							// Sends 1 to DALI_2_COIL_REG_2; the OFF button beside it sends 2.
							sendHighToDevice (true, "DALI_2_COIL_REG_2", 1);
						};
						lighting1UpDigital.Controls.Add (someButton, 1, cur);
					}
					{
						Button someButton = new Button ();
						someButton.AutoSize = true;
						someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						someButton.Name = "DALI_2_LIGHTING_OFF";
						someButton.Text = "Lighting 2 OFF";
						someButton.Click += delegate (object s, EventArgs e) {
							sendHighToDevice (true, "DALI_2_COIL_REG_2", 2);
						};
						lighting1UpDigital.Controls.Add (someButton, 2, cur++);
					}
					tlpLighting2.Controls.Add (lighting1UpDigital, 0, 1);

					#endregion
				}

				{
					#region downSmall

					TableLayoutPanel lighting1DownSmall = new Widgets.Components.FocusableTableLayoutPanel ();
					lighting1DownSmall.Name = "tlpLIGHTING_DOWN_2";
					lighting1DownSmall.AutoSize = true;
					lighting1DownSmall.ColumnCount = 3;
					for (int i = 0; i < lighting1DownSmall.ColumnCount; i++) lighting1DownSmall.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
					lighting1DownSmall.Padding = new Padding (10);
					lighting1DownSmall.Location = new Point (0, 0);
					lighting1DownSmall.RowCount = 20;
					for (int i = 0; i < lighting1DownSmall.RowCount; i++) lighting1DownSmall.RowStyles.Add (new RowStyle (SizeType.AutoSize));

					GroupBox dali2NetworkGb = new GroupBox ();
					dali2NetworkGb.AutoSize = true;
					dali2NetworkGb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					dali2NetworkGb.Name = "lighting2GroupBox";
					dali2NetworkGb.Text = "DALI 2 Network";

					{
						TableLayoutPanel dali2NetworkLayout = new Widgets.Components.FocusableTableLayoutPanel ();
						dali2NetworkLayout.Name = "tlpDali2Network";
						dali2NetworkLayout.AutoSize = true;
						dali2NetworkLayout.ColumnCount = 6;
						for (int i = 0; i < dali2NetworkLayout.ColumnCount; i++) dali2NetworkLayout.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
						dali2NetworkLayout.Padding = new Padding (10);
						dali2NetworkLayout.Location = new Point (0, 0);
						dali2NetworkLayout.RowCount = 20;
						for (int i = 0; i < dali2NetworkLayout.RowCount; i++) dali2NetworkLayout.RowStyles.Add (new RowStyle (SizeType.AutoSize));

						int curIn = 0;
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Switch";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Switch Type";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox switchType = new Widgets.Components.BackColorChangingTextBox ();
							switchType.AutoSize = true;
							switchType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							switchType.Name = "DALI_2_SWITCH_TYPE";
							switchType.Text = LUX_SENSOR_DEFAULT_VALUE;
							switchType.ReadOnly = true;

							dali2NetworkLayout.Controls.Add (switchType, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Switch Control";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox switchControl = new Widgets.Components.BackColorChangingTextBox ();
							switchControl.AutoSize = true;
							switchControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							switchControl.Name = "DALI_2_SWITCH_CONTROL";
							switchControl.Text = LUX_SENSOR_DEFAULT_VALUE;
							switchControl.ReadOnly = true;

							dali2NetworkLayout.Controls.Add (switchControl, 1, curIn++);
						}

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballasts Discovery";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Number Of Ballasts Discovered";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox PiroxMot1TwoTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1TwoTextBox.AutoSize = true;
							PiroxMot1TwoTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1TwoTextBox.Name = "DALI_2_NUMBER_OF_BALLASTS_DISCOVERED";
							PiroxMot1TwoTextBox.Text = "0";
							PiroxMot1TwoTextBox.ReadOnly = true;

							dali2NetworkLayout.Controls.Add (PiroxMot1TwoTextBox, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Discovery Progress";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox PiroxMot1TwoTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1TwoTextBox.AutoSize = true;
							PiroxMot1TwoTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1TwoTextBox.Name = "DALI_2_DISCOVERY_PROGRESS";
							PiroxMot1TwoTextBox.Text = "0";
							PiroxMot1TwoTextBox.ReadOnly = true;

							dali2NetworkLayout.Controls.Add (PiroxMot1TwoTextBox, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Discovery New";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							Button someButton = new Button ();
							someButton.AutoSize = true;
							someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							someButton.Name = "DALI_2_DISCOVERY_NEW";
							someButton.Text = "Discovery New";
							someButton.Click += delegate (object s, EventArgs e) {
								sendHighToDevice (true, "DALI_2_COIL_REG_2", 12);
							};
							dali2NetworkLayout.Controls.Add (someButton, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Discovery Replace";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							Button someButton = new Button ();
							someButton.AutoSize = true;
							someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							someButton.Name = "DALI_2_DISCOVERY_REPLACE";
							someButton.Text = "Discovery Replace";
							someButton.Click += delegate (object s, EventArgs e) {
								sendHighToDevice (true, "DALI_2_COIL_REG_2", 13);
							};
							dali2NetworkLayout.Controls.Add (someButton, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Discovery Add";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							Button someButton = new Button ();
							someButton.AutoSize = true;
							someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							someButton.Name = "DALI_2_DISCOVERY_ADD";
							someButton.Text = "Discovery Add";
							someButton.Click += delegate (object s, EventArgs e) {
								sendHighToDevice (true, "DALI_2_COIL_REG_2", 14);
							};
							dali2NetworkLayout.Controls.Add (someButton, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Delete Short Addresses";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							Button someButton = new Button ();
							someButton.AutoSize = true;
							someButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							someButton.Name = "DALI_2_DELETE_SHORT_ADDRESSES";
							someButton.Text = "Delete Short Addresses";
							someButton.Click += delegate (object s, EventArgs e) {
								sendHighToDevice (true, "DALI_2_COIL_REG_2", 15);
							};
							dali2NetworkLayout.Controls.Add (someButton, 1, curIn++);
						}

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballasts Control";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "ON/OFF State";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							LED onOffStatusLed = new LED ();
							onOffStatusLed.Name = "DALI_2_ON_OFF_STATUS_LED";
							onOffStatusLed.ColorOn = Color.LimeGreen;
							onOffStatusLed.Anchor = AnchorStyles.None;

							dali2NetworkLayout.Controls.Add (onOffStatusLed, 1, curIn);
						}
						{
							CheckBox singleLightOnOff = new CheckBox ();
							singleLightOnOff.AutoSize = true;
							singleLightOnOff.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							singleLightOnOff.Name = "DALI_2_ON_OFF_STATE";
							singleLightOnOff.Appearance = Appearance.Button;
							singleLightOnOff.Text = "OFF";
							singleLightOnOff.TextAlign = ContentAlignment.MiddleCenter;
							// Same rule as on Lighting 1: unchecked sets bit 0 of
							// DALI_2_COIL_REG_2, checked clears it, and silentUpdate stops the
							// write after the caption is updated.
							singleLightOnOff.CheckedChanged += delegate (object a, EventArgs b) {
								if (((CheckBox) a).Checked) {
									((CheckBox) a).Text = "ON";
								} else {
									((CheckBox) a).Text = "OFF";
								}
								if (silentUpdate) return;

								Control.ControlCollection controls = getControls().Controls;
								Reg reg = registers["DALI_2_COIL_REG_2"];
								int regVal = Convert.ToInt32 (reg.value.ToString ());

								if (!((CheckBox) a).Checked) {
									regVal |= 1 << 0;
								} else {
									regVal &= ~(1 << 0);
								}
								reg.value = regVal;
								reg.status = RegisterStatus.Changed;

								registers["DALI_2_COIL_REG_2"] = reg;
							};
							dali2NetworkLayout.Controls.Add (singleLightOnOff, 2, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Dimming State";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);

						{
							TextBox broadcastSetpoint = new Widgets.Components.BackColorChangingTextBox ();
							broadcastSetpoint.AutoSize = true;
							broadcastSetpoint.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							broadcastSetpoint.Name = "DALI_2_BROADCAST_SETPOINT";
							broadcastSetpoint.Text = "0";
							broadcastSetpoint.Enter += textBoxEnter;
							broadcastSetpoint.Leave += textBoxLeave;

							dali2NetworkLayout.Controls.Add (broadcastSetpoint, 1, curIn);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						dali2NetworkGb.Controls.Add (dali2NetworkLayout);
						dali2NetworkLayout.Location = new Point (10, 15);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballast Address";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Actual Level [0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 1, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Setpoint [0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 2, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Minimum [0-253]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 3, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Maximum [1-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 4, curIn);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Blink";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 5, curIn);

						// Builds ballasts 0 to 15 at rows 17 to 32, names
						// DALI_2_BALLAST_{j}_{FIELD}.
						for (int j = 0; j <= 15; j++) {
							somethingsomething = new Label ();
							somethingsomething.AutoSize = true;
							somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							somethingsomething.Text = j.ToString ();
							somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
							dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn + 1 + j);

							TextBox ballastStatus = new Widgets.Components.BackColorChangingTextBox ();
							ballastStatus.AutoSize = true;
							ballastStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							ballastStatus.Name = $"DALI_2_BALLAST_{j}_STATUS";
							ballastStatus.Text = "0";
							ballastStatus.ReadOnly = true;
							dali2NetworkLayout.Controls.Add (ballastStatus, 1, curIn + 1 + j);

							TextBox ballastSetpoint = new Widgets.Components.BackColorChangingTextBox ();
							ballastSetpoint.AutoSize = true;
							ballastSetpoint.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							ballastSetpoint.Name = $"DALI_2_BALLAST_{j}_SETPOINT";
							ballastSetpoint.Text = "0";
							ballastSetpoint.Enter += textBoxEnter;
							ballastSetpoint.Leave += textBoxLeave;
							dali2NetworkLayout.Controls.Add (ballastSetpoint, 2, curIn + 1 + j);

							TextBox ballastMinimum = new Widgets.Components.BackColorChangingTextBox ();
							ballastMinimum.AutoSize = true;
							ballastMinimum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							ballastMinimum.Name = $"DALI_2_BALLAST_{j}_MINIMUM";
							ballastMinimum.Text = "0";
							ballastMinimum.Enter += textBoxEnter;
							ballastMinimum.Leave += textBoxLeave;
							dali2NetworkLayout.Controls.Add (ballastMinimum, 3, curIn + 1 + j);

							TextBox ballastMaximum = new Widgets.Components.BackColorChangingTextBox ();
							ballastMaximum.AutoSize = true;
							ballastMaximum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							ballastMaximum.Name = $"DALI_2_BALLAST_{j}_MAXIMUM";
							ballastMaximum.Text = "0";
							ballastMaximum.Enter += textBoxEnter;
							ballastMaximum.Leave += textBoxLeave;
							dali2NetworkLayout.Controls.Add (ballastMaximum, 4, curIn + 1 + j);

							ComboBox ballastBlink = new ComboBox ();
							ballastBlink.AutoSize = true;
							ballastBlink.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							ballastBlink.Name = $"DALI_2_BALLAST_{j}_BLINK";
							ballastBlink.Items.AddRange (new [] { "OFF", "ON" });
							ballastBlink.SelectedIndex = 0;
							ballastBlink.Enter += delegate (object s, EventArgs e) {
								// for the duration of the wait: block the register
								Module.Reg reg = registers["DALI_2_BALLAST_BLINK"];
								reg.status = Module.RegisterStatus.Blocked;
								registers["DALI_2_BALLAST_BLINK"] = reg;
							};
							ballastBlink.SelectedIndexChanged += delegate (object s, EventArgs e) {
								if (silentUpdate) {return;;}
								// The index is re-read from the name because the captured loop
								// variable holds 16 after the loop;
								// "DALI_2_BALLAST_12_BLINK".Split('_')[3] is "12".
								j = Convert.ToInt32 (((ComboBox) s).Name.Split ('_') [3]);
								Module.Reg reg = registers["DALI_2_BALLAST_BLINK"];
								// The value is converted directly here, while the Lighting 1
								// handler converts via its string form; both end up with an int to
								// mask.
								int regVal = Convert.ToInt32 (reg.value);

								// For ballast 12, ON sets 1 << 12 = 4096 and OFF clears it.
								if (((ComboBox) s).SelectedIndex != 0) {
									regVal |= 1 << j;
								} else {
									regVal &= ~(1 << j);
								}
								reg.status = Module.RegisterStatus.Changed;
								reg.value = regVal;
								registers["DALI_2_BALLAST_BLINK"] = reg;
							};
							ballastBlink.MouseWheel += delegate (object s, MouseEventArgs e) {
								((HandledMouseEventArgs) e).Handled = true;
							};
							dali2NetworkLayout.Controls.Add (ballastBlink, 5, curIn + 1 + j);
						}

						// Same 17-row skip as on Lighting 1, giving row 33 for the configuration
						// section.
						curIn += 17;
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballasts Configurations";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Fade Rate";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox fadeRate = new Widgets.Components.BackColorChangingTextBox ();
							fadeRate.AutoSize = true;
							fadeRate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							fadeRate.Name = "DALI_2_FADE_RATE";
							fadeRate.Text = "0";
							fadeRate.Enter += textBoxEnter;
							fadeRate.Leave += textBoxLeave;

							dali2NetworkLayout.Controls.Add (fadeRate, 1, curIn);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[1-15]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Fade Time";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox singleLightOn = new Widgets.Components.BackColorChangingTextBox ();
							singleLightOn.AutoSize = true;
							singleLightOn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							singleLightOn.Name = "DALI_2_FADE_TIME";
							singleLightOn.Text = "0";
							singleLightOn.Enter += textBoxEnter;
							singleLightOn.Leave += textBoxLeave;

							dali2NetworkLayout.Controls.Add (singleLightOn, 1, curIn);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[0-15]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Power On Level";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox singleLightOn = new Widgets.Components.BackColorChangingTextBox ();
							singleLightOn.AutoSize = true;
							singleLightOn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							singleLightOn.Name = "DALI_2_POWER_ON_LEVEL";
							singleLightOn.Text = "0";
							singleLightOn.Enter += textBoxEnter;
							singleLightOn.Leave += textBoxLeave;

							dali2NetworkLayout.Controls.Add (singleLightOn, 1, curIn);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "System Failure Level";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox singleLightOn = new Widgets.Components.BackColorChangingTextBox ();
							singleLightOn.AutoSize = true;
							singleLightOn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							singleLightOn.Name = "DALI_2_SYSTEM_FAILURE_LEVEL";
							singleLightOn.Text = "0";
							singleLightOn.Enter += textBoxEnter;
							singleLightOn.Leave += textBoxLeave;

							dali2NetworkLayout.Controls.Add (singleLightOn, 1, curIn);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Left;
						somethingsomething.Text = "[0-254]";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 2, curIn++);

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Ballasts Reset";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							Button dali1ReplaceConfigurationButton = new Button ();
							dali1ReplaceConfigurationButton.AutoSize = true;
							dali1ReplaceConfigurationButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							dali1ReplaceConfigurationButton.Name = "DALI_2_BALLASTS_RESET";
							dali1ReplaceConfigurationButton.Text = "Ballasts Reset";
							dali1ReplaceConfigurationButton.Click += delegate (object s, EventArgs e) {
								// Sends 11 to DALI_2_COIL_REG_2.
								sendHighToDevice (true, "DALI_2_COIL_REG_2", 11);
							};

							dali2NetworkLayout.Controls.Add (dali1ReplaceConfigurationButton, 1, curIn++);
						}

						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Statistics";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn++);
						dali2NetworkLayout.SetColumnSpan (somethingsomething, 2);
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Received Frames";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox PiroxMot1OneTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1OneTextBox.AutoSize = true;
							PiroxMot1OneTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1OneTextBox.Name = "DALI_2_RECEIVED_FRAMES";
							PiroxMot1OneTextBox.Text = "0";
							PiroxMot1OneTextBox.ReadOnly = true;

							dali2NetworkLayout.Controls.Add (PiroxMot1OneTextBox, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Error Frames";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox PiroxMot1ThreeTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1ThreeTextBox.AutoSize = true;
							PiroxMot1ThreeTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1ThreeTextBox.Name = "DALI_2_ERORR_FRAMES";
							PiroxMot1ThreeTextBox.Text = "0";
							PiroxMot1ThreeTextBox.ReadOnly = true;

							dali2NetworkLayout.Controls.Add (PiroxMot1ThreeTextBox, 1, curIn++);
						}
						somethingsomething = new Label ();
						somethingsomething.AutoSize = true;
						somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						somethingsomething.Text = "Transmitted Frames";
						somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
						dali2NetworkLayout.Controls.Add (somethingsomething, 0, curIn);
						{
							TextBox PiroxMot1FourTextBox = new Widgets.Components.BackColorChangingTextBox ();
							PiroxMot1FourTextBox.AutoSize = true;
							PiroxMot1FourTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							PiroxMot1FourTextBox.Name = "DALI_2_TRANSMITTED_FRAMES";
							PiroxMot1FourTextBox.Text = "0";
							PiroxMot1FourTextBox.ReadOnly = true;

							dali2NetworkLayout.Controls.Add (PiroxMot1FourTextBox, 1, curIn++);
						}
					}


					lighting1DownSmall.Controls.Add (dali2NetworkGb);
					lighting1DownSmall.SetColumnSpan (dali2NetworkGb, 2);
					#endregion
					tlpLighting2.Controls.Add (lighting1DownSmall, 0, 2);
				}
				tp.Controls.Add (tlpLighting2);
			}

			{
				// LLC page: a zone count selector and a per-zone table of setpoint, Kp, Ki, Kd and
				// offset.
				TabPage tp = new Widgets.Components.FocusableTabPage ();
				tp.Name = "tpLLC";
				tp.Text = "LLC";
				tp.AutoScroll = true;
				tc.TabPages.Add (tp);
	
				// Single-cell outer grid with 20 pixels of padding; the group box inside it fills
				// the cell via DockStyle.Fill.
				TableLayoutPanel tlpMaster = new TableLayoutPanel ();
				tlpMaster.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				tlpMaster.AutoSize = true;
				tlpMaster.Padding = new Padding (20);
				tlpMaster.ColumnCount = 1;
				tlpMaster.RowCount = 1;

				tp.Controls.Add (tlpMaster);

				GroupBox gbLLC = new GroupBox ();
				gbLLC.AutoSize = true;
				gbLLC.Name = "gbLLC";
				gbLLC.Text = "LLC Config";
				gbLLC.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				gbLLC.Dock = DockStyle.Fill;
				tlpMaster.Controls.Add (gbLLC);

				// Two rows: the zone count panel and then the setpoint panel, both added without
				// positions so they fill the cells in the order they are added.
				TableLayoutPanel tlpLLC = new Widgets.Components.FocusableTableLayoutPanel ();
				tlpLLC.Name = "tlpLLC";
				tlpLLC.AutoSize = true;
				tlpLLC.ColumnCount = 1;
				tlpLLC.RowCount = 2;
				tlpLLC.Location = new Point (10, 25);
				gbLLC.Controls.Add (tlpLLC);



				// Holds only the zone count caption and combo, at columns 0 and 1 of row 0.
				TableLayoutPanel tlpLLCZoneCount = new TableLayoutPanel ();
				tlpLLCZoneCount.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				tlpLLCZoneCount.AutoSize = true;
				tlpLLCZoneCount.ColumnCount = 3;

				tlpLLC.Controls.Add (tlpLLCZoneCount);

				// Six columns: zone name, setpoint, Kp, Ki, Kd and offset; headers go on row 0
				// from column 1 on, zones on rows 1 and 2.
				TableLayoutPanel tlpLLCSetpoint = new TableLayoutPanel ();
				tlpLLCSetpoint.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				tlpLLCSetpoint.AutoSize = true;
				tlpLLCSetpoint.ColumnCount = 6;

				tlpLLC.Controls.Add (tlpLLCSetpoint);

				{
					Label lbZoneCount = new Label ();
					lbZoneCount.Name = "lbLLCZoneCount";
					lbZoneCount.Text = "LLC Zone Count";
					lbZoneCount.AutoSize = true;
					lbZoneCount.TextAlign = ContentAlignment.MiddleLeft;
					lbZoneCount.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					tlpLLCZoneCount.Controls.Add (lbZoneCount, 0, 0);

					ComboBox cbZoneCount = new ComboBox ();
					// The Name is also the register key used by both handlers below, so the
					// register must exist under LLC_ZONE_COUNT.
					cbZoneCount.Name = "LLC_ZONE_COUNT";
					cbZoneCount.Items.AddRange(new [] { "1", "2" });
					// Defaults to "2", set before the handlers exist so no register write happens
					// during construction.
					cbZoneCount.SelectedIndex = 1;
					// The width is the DropDownWidth result for this combo plus the system scroll
					// bar width.
					cbZoneCount.Width = SystemInformation.VerticalScrollBarWidth + DropDownWidth(cbZoneCount);
					// Focus marks the register Blocked, looked up through the combo's own name.
					cbZoneCount.Enter += delegate (object s, EventArgs e) {
						Reg reg = registers[((ComboBox) s).Name];
						reg.status = RegisterStatus.Blocked;
						registers[((ComboBox) s).Name] = reg;
					};
					// Stores the selected index plus one, so the first item "1" becomes 1 and "2"
					// becomes 2, and marks the register Changed.
					cbZoneCount.SelectedIndexChanged += delegate (object s, EventArgs e) {
						if (silentUpdate) {return;;}
						Reg reg = registers[((ComboBox) s).Name];
						reg.status = RegisterStatus.Changed;
						reg.value = ((ComboBox) s).SelectedIndex + 1; // because its one indexed, not zero indexed
						registers[((ComboBox) s).Name] = reg;
					};
					tlpLLCZoneCount.Controls.Add (cbZoneCount, 1, 0);
				}

				{
					Label lbSetpoint = new Label ();
					lbSetpoint.Text = "Setpoint [0-60000 lx]";
					lbSetpoint.AutoSize = true;
					lbSetpoint.TextAlign = ContentAlignment.MiddleLeft;
					lbSetpoint.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					tlpLLCSetpoint.Controls.Add (lbSetpoint, 1, 0);

					Label lbKp = new Label ();
					lbKp.Text = "Kp";
					lbKp.AutoSize = true;
					lbKp.TextAlign = ContentAlignment.MiddleLeft;
					lbKp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					tlpLLCSetpoint.Controls.Add (lbKp, 2, 0);

					Label lbKi = new Label ();
					lbKi.Text = "Ki";
					lbKi.AutoSize = true;
					lbKi.TextAlign = ContentAlignment.MiddleLeft;
					lbKi.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					tlpLLCSetpoint.Controls.Add (lbKi, 3, 0);

					Label lbKd = new Label ();
					lbKd.Text = "Kd";
					lbKd.AutoSize = true;
					lbKd.TextAlign = ContentAlignment.MiddleLeft;
					lbKd.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					tlpLLCSetpoint.Controls.Add (lbKd, 4, 0);

					Label lbOffset = new Label ();
					lbOffset.Text = "Offset [-254-254]";
					lbOffset.AutoSize = true;
					lbOffset.TextAlign = ContentAlignment.MiddleLeft;
					lbOffset.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					tlpLLCSetpoint.Controls.Add (lbOffset, 5, 0);

					// Builds exactly two zones; names use i + 1, giving LLC_SETPOINT_ZONE_1 and
					// LLC_SETPOINT_ZONE_2 and likewise for the gains.
					for (int i = 0; i < 2; i++) {
						Label zone = new Label ();
						zone.Text = $"Zone {i + 1}";
						zone.AutoSize = true;
						zone.TextAlign = ContentAlignment.MiddleLeft;
						zone.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						tlpLLCSetpoint.Controls.Add (zone, 0, i + 1);

						TextBox setpoint = new Widgets.Components.BackColorChangingTextBox ();
						setpoint.AutoSize = true;
						setpoint.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						setpoint.Name = $"LLC_SETPOINT_ZONE_{i + 1}";
						setpoint.Text = "0";
						setpoint.Enter += textBoxEnter;
						setpoint.Leave += textBoxLeave;
						tlpLLCSetpoint.Controls.Add (setpoint, 1, i + 1);

						TextBox kp = new Widgets.Components.BackColorChangingTextBox ();
						kp.AutoSize = true;
						kp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						kp.Name = $"LLC_KP_ZONE_{i + 1}";
						kp.Text = "0";
						kp.Enter += textBoxEnter;
						// The three gain fields use floatTextBoxLeave instead of textBoxLeave, so
						// their text goes through a separate leave handler from the setpoint and
						// offset fields.
						kp.Leave += floatTextBoxLeave;
						tlpLLCSetpoint.Controls.Add (kp, 2, i + 1);

						TextBox ki = new Widgets.Components.BackColorChangingTextBox ();
						ki.AutoSize = true;
						ki.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						ki.Name = $"LLC_KI_ZONE_{i + 1}";
						ki.Text = "0";
						ki.Enter += textBoxEnter;
						ki.Leave += floatTextBoxLeave;
						tlpLLCSetpoint.Controls.Add (ki, 3, i + 1);

						TextBox kd = new Widgets.Components.BackColorChangingTextBox ();
						kd.AutoSize = true;
						kd.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						kd.Name = $"LLC_KD_ZONE_{i + 1}";
						kd.Text = "0";
						kd.Enter += textBoxEnter;
						kd.Leave += floatTextBoxLeave;
						tlpLLCSetpoint.Controls.Add (kd, 4, i + 1);

						// Only zone 2 gets an offset field; zone 1's offset cell stays empty.
						if (i > 0) {
							TextBox offset = new Widgets.Components.BackColorChangingTextBox ();
							offset.AutoSize = true;
							offset.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							offset.Name = $"LLC_OFFSET_ZONE_{i + 1}";
							offset.Text = "0";
							offset.Enter += textBoxEnter;
							offset.Leave += textBoxLeave;
							tlpLLCSetpoint.Controls.Add (offset, 5, i + 1);
						}
					}
				}
			}

			{
				// PIR sensor page with one row per sensor; unlike the lighting pages it has no
				// AutoScroll.
				TabPage tp = new Widgets.Components.FocusableTabPage ();
				tp.Name = "tpSI";
				tp.Text = "PIR Sensors";
				tc.TabPages.Add (tp);

				// noOfSI decides how many sensor rows are built; zero builds only the header.
				int noOfFotPiroxs = noOfSI;

				TableLayoutPanel tlpFotPiroxs = new Widgets.Components.FocusableTableLayoutPanel ();
				tlpFotPiroxs.Name = "tlpSI";
				tlpFotPiroxs.AutoSize = true;
				tlpFotPiroxs.ColumnCount = 10;
				for (int i = 0; i < tlpFotPiroxs.ColumnCount; i++) tlpFotPiroxs.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
				tlpFotPiroxs.Padding = new Padding (10);
				tlpFotPiroxs.Location = new Point (0, 0);
				tlpFotPiroxs.RowCount = 20;
				for (int i = 0; i < tlpFotPiroxs.RowCount; i++) tlpFotPiroxs.RowStyles.Add (new RowStyle (SizeType.AutoSize));

				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Input Name";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				// Headers go on row cur, which is 6 when this runs because the lighting pages
				// advanced the shared counter; sensors follow on rows cur + i + 1.
				tlpFotPiroxs.Controls.Add (somethingsomething, 0, cur);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Input\nState";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpFotPiroxs.Controls.Add (somethingsomething, 1, cur);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Input Blocking";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpFotPiroxs.Controls.Add (somethingsomething, 2, cur);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "PIR Type";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpFotPiroxs.Controls.Add (somethingsomething, 3, cur);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Control Mode";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpFotPiroxs.Controls.Add (somethingsomething, 4, cur);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "PIR Off Delay [s]";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpFotPiroxs.Controls.Add (somethingsomething, 5, cur);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "PIR Dimm Time [s]";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpFotPiroxs.Controls.Add (somethingsomething, 6, cur);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "PIR Dimm Level [%]";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpFotPiroxs.Controls.Add (somethingsomething, 7, cur);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "PIR Status";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpFotPiroxs.Controls.Add (somethingsomething, 8, cur);


				// Indexes are zero-based in control names but one-based in the caption: i = 0
				// gives caption S1 and names such as SI0_FLAG and SI_0_INPUT_BLOCKING.
				for (int i = 0; i < noOfFotPiroxs; i++) {
					somethingsomething = new Label ();
					somethingsomething.AutoSize = true;
					somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					somethingsomething.Name = $"PIR_LABEL_{i + 1}";
					somethingsomething.Text = $"S{i + 1}";
					somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
					tlpFotPiroxs.Controls.Add (somethingsomething, 0, cur + i + 1);
					{
						LED siLED = new LED ();
						siLED.Name = $"SI{i}_FLAG";
						siLED.ColorOn = Color.LimeGreen;
						siLED.Anchor = AnchorStyles.None;

						tlpFotPiroxs.Controls.Add (siLED, 1, cur + i + 1);
					}
					{
						CheckBox inputBlockingCheckBox = new CheckBox ();
						inputBlockingCheckBox.AutoSize = true;
						inputBlockingCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						inputBlockingCheckBox.Name = $"SI_{i}_INPUT_BLOCKING";
						inputBlockingCheckBox.Appearance = Appearance.Button;
						inputBlockingCheckBox.Text = "OFF";
						inputBlockingCheckBox.TextAlign = ContentAlignment.MiddleCenter;
						// Caption first, then the silentUpdate check, then the write, so a
						// programmatic refresh updates the caption without touching any register.
						inputBlockingCheckBox.CheckedChanged += delegate (object a, EventArgs b) {
							CheckBox _a = a as CheckBox;
							if (_a.Checked) {
								_a.Text = "ON";
							} else {
								_a.Text = "OFF";
							}
							if (silentUpdate) {return;;}
							// The lighting mode is derived from the PIR_DIPSWITCH register through
							// GetLightingMode and decides which register receives the blocking
							// flag.
							uint mode = Convert.ToUInt32 (registers["PIR_DIPSWITCH"].value);
							LightingMode curMode = GetLightingMode (mode);

							// Reads one character at index 3 of a name like "SI_2_INPUT_BLOCKING",
							// which gives 2; this works for sensor indexes 0 to 9.
							int siNum = Convert.ToInt32 (_a.Name.Substring (3, 1));

							if (curMode == LightingMode.LLC) {
								// In LLC mode the flag goes to bit 2 + siNum of DI_INPUT_BLOCKING
								// through SetRegisterBit, so sensor 0 uses bit 2 and sensor 1 bit
								// 3.
								SetRegisterBit ("DI_INPUT_BLOCKING", (byte) (2 + siNum), _a.Checked);
							} else {
								// In any other mode each sensor has its own SI_{n}_INPUT_BLOCKING
								// register, and the flag is bit 3 (value 8) of it.
								Reg siInputBlocking = registers[$"SI_{siNum}_INPUT_BLOCKING"];
								int siRegVal = Convert.ToInt32 (siInputBlocking.value);

								if ((a as CheckBox).Checked) {
									// Example with register value 5: checking gives 5 | 8 = 13 and
									// unchecking gives 13 & ~8 = 5.
									siRegVal |= 8;
								} else {
									siRegVal &= ~8;
								}
								siInputBlocking.value = siRegVal;
								siInputBlocking.status = RegisterStatus.Changed;
								registers[$"SI_{siNum}_INPUT_BLOCKING"] = siInputBlocking;
							}
						};
						tlpFotPiroxs.Controls.Add (inputBlockingCheckBox, 2, cur + i + 1);
					}

					{
						ComboBox cbPirType = new ComboBox ();
						// Name doubles as the register key for both handlers, for example
						// SI0_PIR_TYPE.
						cbPirType.Name = $"SI{i}_PIR_TYPE";
						cbPirType.Items.AddRange(new [] { "  NO  ", "  NC  " });
						cbPirType.SelectedIndex = 0;
						cbPirType.Width = SystemInformation.VerticalScrollBarWidth + DropDownWidth(cbPirType);
						cbPirType.Enter += delegate (object s, EventArgs e) {
							Reg reg = registers[((ComboBox) s).Name];
							reg.status = RegisterStatus.Blocked;
							registers[((ComboBox) s).Name] = reg;
						};
						cbPirType.SelectedIndexChanged += delegate (object s, EventArgs e) {
							if (silentUpdate) {return;;}
							Reg reg = registers[((ComboBox) s).Name];
							reg.status = RegisterStatus.Changed;
							// Index 0 ("NO") stores 5 and index 1 ("NC") stores 6; the number
							// stored is the index plus 5.
							ushort val = (ushort) (((ComboBox) s).SelectedIndex + 5);
							reg.value = val;
							registers[((ComboBox) s).Name] = reg;
						};
						tlpFotPiroxs.Controls.Add (cbPirType, 3, cur + i + 1);
					}

					{
						// Read-only display, starting at "1" until code elsewhere fills it by
						// name.
						TextBox siControlMode = new Widgets.Components.BackColorChangingTextBox ();
						siControlMode.AutoSize = true;
						siControlMode.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						siControlMode.Name = $"SI{i}_CONTROL_MODE";
						siControlMode.Text = "1";
						siControlMode.ReadOnly = true;

						tlpFotPiroxs.Controls.Add (siControlMode, 4, cur + i + 1);
					}

					{
						// Off delay, dimm time and dimm level are editable and use the shared
						// textBoxEnter and textBoxLeave handlers; their names start with PIR{i}
						// rather than SI{i}.
						TextBox pirOffDelay = new Widgets.Components.BackColorChangingTextBox ();
						pirOffDelay.AutoSize = true;
						pirOffDelay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						pirOffDelay.Name = $"PIR{i}_OFF_DELAY";
						pirOffDelay.Text = LUX_SENSOR_DEFAULT_VALUE;
						pirOffDelay.Enter += textBoxEnter;
						pirOffDelay.Leave += textBoxLeave;

						tlpFotPiroxs.Controls.Add (pirOffDelay, 5, cur + i + 1);
					}

					{
						TextBox pirDimmTime = new Widgets.Components.BackColorChangingTextBox ();
						pirDimmTime.AutoSize = true;
						pirDimmTime.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						pirDimmTime.Name = $"PIR{i}_DIMM_TIME";
						pirDimmTime.Text = LUX_SENSOR_DEFAULT_VALUE;
						pirDimmTime.Enter += textBoxEnter;
						pirDimmTime.Leave += textBoxLeave;

						tlpFotPiroxs.Controls.Add (pirDimmTime, 6, cur + i + 1);
					}

					{
						TextBox pirDimmLvl = new Widgets.Components.BackColorChangingTextBox ();
						pirDimmLvl.AutoSize = true;
						pirDimmLvl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						pirDimmLvl.Name = $"PIR{i}_DIMM_LEVEL";
						pirDimmLvl.Text = LUX_SENSOR_DEFAULT_VALUE;
						pirDimmLvl.Enter += textBoxEnter;
						pirDimmLvl.Leave += textBoxLeave;

						tlpFotPiroxs.Controls.Add (pirDimmLvl, 7, cur + i + 1);
					}

					{
						// Status LED in column 8, the last heading column; the grid declares 10
						// columns.
						LED pirLED = new LED ();
						pirLED.Name = $"PIR{i}_STATUS";
						pirLED.ColorOn = Color.LimeGreen;
						pirLED.Anchor = AnchorStyles.None;

						tlpFotPiroxs.Controls.Add (pirLED, 8, cur + i + 1);
					}
				}
				tp.Controls.Add (tlpFotPiroxs);
			}

			{
				// LUX sensor page: one header row plus one row per sensor, docked to the top of
				// the page.
				TabPage tp = new Widgets.Components.FocusableTabPage ();
				tp.Name = "tpLuxSensors";
				tp.Text = "LUX Sensors";
				tc.TabPages.Add (tp);

				TableLayoutPanel tlpLuxSensors = new TableLayoutPanel ();
				// RowCount is noOfLux + 1, for example 5 rows for 4 sensors, because row 0 holds
				// the headings.
				tlpLuxSensors.RowCount = noOfLux + 1; // one more for column headings
				tlpLuxSensors.ColumnCount = 8;
				tlpLuxSensors.AutoSize = true;
				tlpLuxSensors.Dock = DockStyle.Top;
				tlpLuxSensors.Padding = new Padding (15);

				{// headings
					Label lbInputName = new Label ();
					lbInputName.Name = "lbLuxInputName";
					lbInputName.Text = "Input Name";
					lbInputName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					lbInputName.AutoSize = true;
					lbInputName.TextAlign = ContentAlignment.MiddleCenter;

					Label lbInputValue = new Label ();
					lbInputValue.Name = "lbLuxInputValue";
					lbInputValue.Text = "Input Value";
					lbInputValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					lbInputValue.AutoSize = true;
					lbInputValue.TextAlign = ContentAlignment.MiddleCenter;

					Label lbSensorType = new Label ();
					lbSensorType.Name = "lbLuxSensorType";
					lbSensorType.Text = "Sensor Type";
					lbSensorType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					lbSensorType.AutoSize = true;
					lbSensorType.TextAlign = ContentAlignment.MiddleCenter;

					Label lbEnable = new Label ();
					lbEnable.Name = "lbLuxEnable";
					lbEnable.Text = "Enable";
					lbEnable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					lbEnable.AutoSize = true;
					lbEnable.TextAlign = ContentAlignment.MiddleCenter;

					Label lbMin = new Label ();
					lbMin.Name = "lbLuxMin";
					lbMin.Text = "Min [lx]";
					lbMin.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					lbMin.AutoSize = true;
					lbMin.TextAlign = ContentAlignment.MiddleCenter;

					Label lbMax = new Label ();
					lbMax.Name = "lbLuxMax";
					lbMax.Text = "Max [lx]";
					lbMax.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					lbMax.AutoSize = true;
					lbMax.TextAlign = ContentAlignment.MiddleCenter;

					Label lbRead = new Label ();
					lbRead.Name = "lbLuxLux";
					lbRead.Text = "Lux [lx]";
					lbRead.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					lbRead.AutoSize = true;
					lbRead.TextAlign = ContentAlignment.MiddleCenter;

					// All heading labels are created first and then placed in row 0, columns 0 to
					// 6.
					tlpLuxSensors.Controls.Add (lbInputName, 0, 0);
					tlpLuxSensors.Controls.Add (lbInputValue, 1, 0);
					tlpLuxSensors.Controls.Add (lbSensorType, 2, 0);
					tlpLuxSensors.Controls.Add (lbEnable, 3, 0);
					tlpLuxSensors.Controls.Add (lbMin, 4, 0);
					tlpLuxSensors.Controls.Add (lbMax, 5, 0);
					tlpLuxSensors.Controls.Add (lbRead, 6, 0);
				}

				// Sensor i goes on row i + 1, and all its control names end in the zero-based
				// index i.
				for (int i = 0; i < noOfLux; i++) {
					Label lbInputName = new Label ();
					lbInputName.Name = $"LUX_INPUT_NAME_{i}";
					lbInputName.Text = "-"; // default value
					lbInputName.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					lbInputName.AutoSize = true;
					lbInputName.TextAlign = ContentAlignment.MiddleCenter;

					TextBox tbInputValue = new TextBox ();
					tbInputValue.ReadOnly = true;
					tbInputValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					tbInputValue.Name = $"LUX_INPUT_VALUE_{i}";
					tbInputValue.Text = LUX_SENSOR_DEFAULT_VALUE; // default value

					ComboBox cbSensorType = new ComboBox ();
					cbSensorType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					cbSensorType.Name = $"LUX_SENSOR_TYPE_{i}";
					// Items come from LUX_SENSOR_TYPES, and the first entry is selected before the
					// handler is attached so no write happens during construction.
					cbSensorType.Items.AddRange (LUX_SENSOR_TYPES);
					cbSensorType.SelectedIndex = 0;
					cbSensorType.Width = SystemInformation.VerticalScrollBarWidth + DropDownWidth(cbSensorType);
					// Focus handling is delegated to BlockRegisterOnEnter rather than an inline
					// lambda.
					cbSensorType.Enter += BlockRegisterOnEnter;
					// Stores the selected index itself as the register value, under the register
					// named like the combo, for example LUX_SENSOR_TYPE_0.
					cbSensorType.SelectedIndexChanged += delegate (object sender, EventArgs eventArgs) {
						if (silentUpdate) {return;;}
						ComboBox cb = sender as ComboBox;
						ushort val = (ushort) cb.SelectedIndex;

						Reg reg = registers[cb.Name];
						reg.value = val;
						reg.status = RegisterStatus.Changed;
						registers[cb.Name] = reg;
					};

					CheckBox cbLuxEnable = new CheckBox ();
					cbLuxEnable.AutoSize = true;
					cbLuxEnable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					cbLuxEnable.Name = $"LUX_SENSOR_ENABLE_{i}";
					cbLuxEnable.Appearance = Appearance.Button;
					cbLuxEnable.Text = "OFF";
					cbLuxEnable.TextAlign = ContentAlignment.MiddleCenter;
					// Caption follows Checked before the silentUpdate check; the write then sets
					// or clears one bit of the shared LUX_SENSOR_ENABLE register.
					cbLuxEnable.CheckedChanged += delegate (object sender, EventArgs eventArgs) {
						CheckBox cb = sender as CheckBox;
						cb.Text = (cb.Checked ? "ON" : "OFF");
						if (silentUpdate) {return;;}

						// Index 18 is the first character after "LUX_SENSOR_ENABLE_", so sensor 3
						// gives bit 3; only one character is read, which covers indexes 0 to 9.
						int luxNum = Convert.ToInt32 (cb.Name.Substring (18, 1));
						SetRegisterBit ("LUX_SENSOR_ENABLE", (byte) luxNum, cb.Checked);
					};

					TextBox luxMin = new Widgets.Components.BackColorChangingTextBox ();
					luxMin.AutoSize = true;
					luxMin.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					luxMin.Name = $"LUX_SENSOR_MIN_{i}";
					luxMin.Text = LUX_SENSOR_DEFAULT_VALUE;
					luxMin.Enter += textBoxEnter;
					luxMin.Leave += textBoxLeave;

					TextBox luxMax = new Widgets.Components.BackColorChangingTextBox ();
					luxMax.AutoSize = true;
					luxMax.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					luxMax.Name = $"LUX_SENSOR_MAX_{i}";
					luxMax.Text = LUX_SENSOR_DEFAULT_VALUE;
					luxMax.Enter += textBoxEnter;
					luxMax.Leave += textBoxLeave;

					// Read-only yet still wired to the shared enter and leave handlers like the
					// editable min and max fields.
					TextBox luxRead = new Widgets.Components.BackColorChangingTextBox ();
					luxRead.AutoSize = true;
					luxRead.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					luxRead.Name = $"LUX_SENSOR_READ_{i}";
					luxRead.Text = LUX_SENSOR_DEFAULT_VALUE;
					luxRead.Enter += textBoxEnter;
					luxRead.Leave += textBoxLeave;
					luxRead.ReadOnly = true;					

					tlpLuxSensors.Controls.Add (lbInputName, 0, i + 1);
					tlpLuxSensors.Controls.Add (tbInputValue, 1, i + 1);
					tlpLuxSensors.Controls.Add (cbSensorType, 2, i + 1);
					tlpLuxSensors.Controls.Add (cbLuxEnable, 3, i + 1);
					tlpLuxSensors.Controls.Add (luxMin, 4, i + 1);
					tlpLuxSensors.Controls.Add (luxMax, 5, i + 1);
					tlpLuxSensors.Controls.Add (luxRead, 6, i + 1);
				}

				tp.Controls.Add (tlpLuxSensors);
			}

			{
				// Switch (digital input) page with one row per input, numbered from 1.
				TabPage tp = new Widgets.Components.FocusableTabPage ();
				tp.Name = "tpDI";
				tp.Text = "Switches";
				tc.TabPages.Add (tp);

				// noOfDI sets how many input rows are built.
				int noOfPushButtons = noOfDI;

				TableLayoutPanel tlpPushButtons = new Widgets.Components.FocusableTableLayoutPanel ();
				tlpPushButtons.Name = "tlpDI";
				tlpPushButtons.AutoSize = true;
				tlpPushButtons.ColumnCount = 6;
				for (int i = 0; i < tlpPushButtons.ColumnCount; i++) tlpPushButtons.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
				tlpPushButtons.Padding = new Padding (10);
				tlpPushButtons.Location = new Point (0, 0);
				tlpPushButtons.RowCount = 20;
				for (int i = 0; i < tlpPushButtons.RowCount; i++) tlpPushButtons.RowStyles.Add (new RowStyle (SizeType.AutoSize));

				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = string.Empty;
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				// Row 0 holds the headings, with an empty label over the name column.
				tlpPushButtons.Controls.Add (somethingsomething, 0, 0);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Input State";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpPushButtons.Controls.Add (somethingsomething, 1, 0);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Input Blocking";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpPushButtons.Controls.Add (somethingsomething, 2, 0);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Command";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpPushButtons.Controls.Add (somethingsomething, 3, 0);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Control Mode";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpPushButtons.Controls.Add (somethingsomething, 4, 0);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Dimming";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpPushButtons.Controls.Add (somethingsomething, 5, 0);
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				// Empty spacer in row 1 spanning two columns; input rows therefore start at row 2.
				tlpPushButtons.Controls.Add (somethingsomething, 0, 1);
				tlpPushButtons.SetColumnSpan (somethingsomething, 2);


				// i runs from 1 to noOfDI and each input sits on row i + 1, so DI1 is on row 2.
				for (int i = 1; i <= noOfPushButtons; i++) {
					somethingsomething = new Label ();
					somethingsomething.AutoSize = true;
					somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					somethingsomething.Text = $"DI{i}";
					somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
					tlpPushButtons.Controls.Add (somethingsomething, 0, i + 1);
					{
						LED stateLed = new LED ();
						stateLed.Name = $"DI{i}_STATE";
						stateLed.ColorOn = Color.LimeGreen;
						stateLed.Anchor = AnchorStyles.None;

						tlpPushButtons.Controls.Add (stateLed, 1, i + 1);
					}
					{
						CheckBox inputBlockingCheckBox = new CheckBox ();
						inputBlockingCheckBox.AutoSize = true;
						inputBlockingCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						inputBlockingCheckBox.Name = $"DI{i}_INPUT_BLOCKING";
						inputBlockingCheckBox.Appearance = Appearance.Button;
						inputBlockingCheckBox.Text = "OFF";
						inputBlockingCheckBox.TextAlign = ContentAlignment.MiddleCenter;
						// Same order as elsewhere: caption, then the silentUpdate check, then one
						// bit of DIGITAL_INPUT_BLOCKING.
						inputBlockingCheckBox.CheckedChanged += delegate (object a, EventArgs b) {
							CheckBox _a = a as CheckBox;
							if (_a.Checked) {
								_a.Text = "ON";
							} else {
								_a.Text = "OFF";
							}
							if (silentUpdate) {return;;}

							// "DI3_INPUT_BLOCKING".Substring(2, 1) is "3", minus one gives bit 2;
							// one character is read, so inputs 1 to 9 map to bits 0 to 8.
							int num = Convert.ToInt32 (_a.Name.Substring (2, 1)) - 1; // DI pin that triggered changed event
							SetRegisterBit ("DIGITAL_INPUT_BLOCKING", (byte) num, _a.Checked);
						};
						tlpPushButtons.Controls.Add (inputBlockingCheckBox, 2, i + 1);
					}
					{
						// Long-press button: its loopTimer's Elapsed sets the input's command bit
						// and MouseUp clears it, so the bit reflects whether the button is held.
						Widgets.Components.LongClickButton command = new Widgets.Components.LongClickButton ();
						command.AutoSize = true;
						command.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						command.Name = $"DI{i}_COMMAND";
						command.Text = "OFF";
						command.TextAlign = ContentAlignment.MiddleCenter;
						// On each timer tick, while the control named DI{n}_COMMAND reads as
						// checked, bit n - 1 of DIGITAL_INPUT_COMMAND is set; this handler never
						// clears the bit.
						command.loopTimer.Elapsed += delegate (object a, System.Timers.ElapsedEventArgs b) {
							if (silentUpdate) {return;;}

							Control.ControlCollection controls = getControls().Controls;
							Reg reg = registers["DIGITAL_INPUT_COMMAND"];
							ushort regVal = Convert.ToUInt16 (reg.value);

							// The input number comes from the third character of the name, for
							// example "DI2_COMMAND" gives 2.
							string aux = command.Name.Substring (2, 1);
							byte nr = Convert.ToByte (aux);

							// Looks the control up by name across the whole module and casts it to
							// CheckBox to read Checked, so the DI{n}_COMMAND control must be a
							// CheckBox.
							if (((CheckBox) controls.Find ($"DI{nr}_COMMAND", true) [0]).Checked) {
								// For DI2, 1 << 1 = 2 is OR-ed in; a register value of 4 becomes
								// 6.
								regVal |= ((ushort) (1 << (nr - 1)));
							}

							reg.value = regVal;
							reg.status = RegisterStatus.Changed;

							registers["DIGITAL_INPUT_COMMAND"] = reg;
						};
						// Release clears the same bit without checking any state, and silentUpdate
						// skips it like the timer handler.
						command.MouseUp += delegate (object a, MouseEventArgs b) {
							if (silentUpdate) {return;;}

							Control.ControlCollection controls = getControls().Controls;
							Reg reg = registers["DIGITAL_INPUT_COMMAND"];
							ushort regVal = Convert.ToUInt16 (reg.value);


							string aux = command.Name.Substring (2, 1);
							byte nr = Convert.ToByte (aux);

							// For DI2 the mask is ~2, so a register value of 6 becomes 4.
							regVal &= ((ushort) ~(1 << (nr - 1)));


							reg.value = regVal;
							reg.status = RegisterStatus.Changed;

							registers["DIGITAL_INPUT_COMMAND"] = reg;
						};
						tlpPushButtons.Controls.Add (command, 3, i + 1);
					}
					// Only DI1 and DI2 get a control mode field and a dimming toggle; other inputs
					// leave columns 4 and 5 empty.
					if (i <= 2) {
						TextBox pushBtnControlMode = new Widgets.Components.BackColorChangingTextBox ();
						pushBtnControlMode.AutoSize = true;
						pushBtnControlMode.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						pushBtnControlMode.Name = $"DI{i}_CONTROL_MODE";
						pushBtnControlMode.Text = "1";
						pushBtnControlMode.ReadOnly = true;

						tlpPushButtons.Controls.Add (pushBtnControlMode, 4, i + 1);
						{
							CheckBox pushBtnDimming = new CheckBox ();
							pushBtnDimming.AutoSize = true;
							pushBtnDimming.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
							pushBtnDimming.Name = $"DI{i}_DIMMING";
							pushBtnDimming.Appearance = Appearance.Button;
							pushBtnDimming.Text = "OFF";
							pushBtnDimming.TextAlign = ContentAlignment.MiddleCenter;
							// Each of the two inputs has its own register DI{n}_DIMMING, found
							// from the digit in the toggle's name.
							pushBtnDimming.CheckedChanged += delegate (object a, EventArgs b) {
								if (((CheckBox) a).Checked) {
									((CheckBox) a).Text = "ON";
								} else {
									((CheckBox) a).Text = "OFF";
								}
								if (silentUpdate) {return;;}

								Control.ControlCollection controls = getControls().Controls;
								int nr = Convert.ToInt32 (((CheckBox) a).Name.Substring (2, 1));
								Reg reg = registers[$"DI{nr}_DIMMING"];
								int regVal = Convert.ToInt32 (reg.value);

								// Inverted relative to the toggle: checked clears bit 4 and
								// unchecked sets it. With value 19, checking gives 3 and
								// unchecking gives 19 again.
								if (((CheckBox) a).Checked) {
									regVal &= ~(1 << 4);
								} else {
									regVal |= (1 << 4);
								}

								reg.value = regVal;
								reg.status = RegisterStatus.Changed;

								registers[$"DI{nr}_DIMMING"] = reg; ;
							};
							tlpPushButtons.Controls.Add (pushBtnDimming, 5, i + 1);
						}
					}
				}

				tp.Controls.Add (tlpPushButtons);
			}

			{
				// Digital output page: state LEDs plus a watchdog time field.
				TabPage tp = new Widgets.Components.FocusableTabPage ();
				tp.Name = "tpDO";
				tp.Text = "Digital Outputs";
				tc.TabPages.Add (tp);

				int noOfDigitalOutputs = noOfDO;

				TableLayoutPanel tlpDigitalOutputs = new Widgets.Components.FocusableTableLayoutPanel ();
				tlpDigitalOutputs.Name = "tlpDO";
				tlpDigitalOutputs.AutoSize = true;
				tlpDigitalOutputs.ColumnCount = 3;
				for (int i = 0; i < tlpDigitalOutputs.ColumnCount; i++) tlpDigitalOutputs.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
				tlpDigitalOutputs.Padding = new Padding (10);
				tlpDigitalOutputs.Location = new Point (0, 0);
				tlpDigitalOutputs.RowCount = 20;
				for (int i = 0; i < tlpDigitalOutputs.RowCount; i++) tlpDigitalOutputs.RowStyles.Add (new RowStyle (SizeType.AutoSize));

				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Output Name";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpDigitalOutputs.Controls.Add (somethingsomething, 0, 0);

				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Output State";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpDigitalOutputs.Controls.Add (somethingsomething, 1, 0);

				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				// The captions Light 1 and Light 2 are placed on fixed rows 1 and 2, while the LED
				// loop below uses rows 1 to noOfDO.
				somethingsomething.Text = "Light 1";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpDigitalOutputs.Controls.Add (somethingsomething, 0, 1);

				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Light 2";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				tlpDigitalOutputs.Controls.Add (somethingsomething, 0, 2);

				// Output i is on row i with name DO{i}_STATE, so indexes start at 1.
				for (int i = 1; i <= noOfDigitalOutputs; i++) {
					LED COState = new LED ();
					COState.Name = $"DO{i}_STATE";
					COState.ColorOn = Color.LimeGreen;
					COState.Anchor = AnchorStyles.None;

					tlpDigitalOutputs.Controls.Add (COState, 1, i);
				}

				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "Watchdog time [s]";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
				// The watchdog row is 2 + noOfDO; with two outputs it is row 4, leaving row 3
				// empty.
				tlpDigitalOutputs.Controls.Add (somethingsomething, 0, 2 + noOfDigitalOutputs);
				{
					TextBox COWatchdogTextBox = new Widgets.Components.BackColorChangingTextBox ();
					COWatchdogTextBox.AutoSize = true;
					COWatchdogTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					COWatchdogTextBox.Name = "WATCHDOG";
					// Starts at "10000" and is edited through the shared textBoxEnter and
					// textBoxLeave handlers.
					COWatchdogTextBox.Text = "10000";
					COWatchdogTextBox.Enter += textBoxEnter;
					COWatchdogTextBox.Leave += textBoxLeave;

					tlpDigitalOutputs.Controls.Add (COWatchdogTextBox, 1, 2 + noOfDigitalOutputs);
				}

				tp.Controls.Add (tlpDigitalOutputs);
			}

			#region RS485 Config
			// RS485 page built outside a block scope, since tlpCOMM is still needed by the reload
			// button handler further down.
			TabPage rs485Page = new Widgets.Components.FocusableTabPage();
			rs485Page.Name = "tpCOMM";
			rs485Page.Text = "RS485 Configuration";
			tc.TabPages.Add (rs485Page);

			TableLayoutPanel tlpCOMM = new Widgets.Components.FocusableTableLayoutPanel();
			tlpCOMM.Name = "tlpCOMM";
			tlpCOMM.AutoSize = true;
			tlpCOMM.ColumnCount = 3;
			for (int i = 0; i < tlpCOMM.ColumnCount; i++) tlpCOMM.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
			tlpCOMM.Padding = new Padding (10);
			tlpCOMM.Location = new Point (0, 0);
			tlpCOMM.RowCount = 20;
			for (int i = 0; i < tlpCOMM.RowCount; i++) tlpCOMM.RowStyles.Add (new RowStyle (SizeType.AutoSize));

			// The shared counter restarts here because this page is a new grid; rows are traced as
			// section caption 0, actual baud rate 1, user baud rate 2, stop bits 3, data bits 4,
			// parity 5, response delay 6, and so on.
			cur = 0;
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Communication Configuration";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur++);
			tlpCOMM.SetColumnSpan (somethingsomething, 2);

			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Actual baud rate";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				TextBox txtActualBaudrate = new Widgets.Components.BackColorChangingTextBox ();
				txtActualBaudrate.AutoSize = true;
				txtActualBaudrate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				// Read-only display showing "0 baud" until code elsewhere fills it by the name
				// actualBaudrate.
				txtActualBaudrate.Name = "actualBaudrate";
				txtActualBaudrate.Text = "0 baud";
				txtActualBaudrate.ReadOnly = true;

				tlpCOMM.Controls.Add (txtActualBaudrate, 1, cur++);
			}

			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "User baud rate";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				TextBox txtUserBaudrate = new Widgets.Components.BackColorChangingTextBox ();
				txtUserBaudrate.AutoSize = true;
				txtUserBaudrate.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				txtUserBaudrate.Name = "baudrate";
				txtUserBaudrate.Text = "0";
				// Shows the typed value times ten as a caption: "960" shows "9600 baud". Text that
				// is not a whole number throws inside the try and is swallowed, leaving the
				// previous caption shown.
				txtUserBaudrate.TextChanged += delegate (object s, EventArgs e) {
					try {
						((Label) getControls().Controls.Find ("baudrateLbl", true) [0]).Text = $"{Convert.ToUInt32 (((TextBox) s).Text) * 10} baud";
					} catch {

					}
				};
				// Blocks the BOUD_RATE register and records the current text in oldValue so Leave
				// can tell whether anything changed.
				txtUserBaudrate.Enter += delegate (object s, EventArgs e) {
					Reg reg = registers["BOUD_RATE"];
					reg.status = RegisterStatus.Blocked;
					registers["BOUD_RATE"] = reg;
					oldValue = ((TextBox) s).Text;
				};
				// On leaving, a changed text is saved as the new register value and the reload
				// controls are marked; unchanged text only unblocks the register.
				txtUserBaudrate.Leave += delegate (object s, EventArgs e) {
					if (silentUpdate) {return;}

					TextBox _s = s as TextBox;
					Reg reg = registers["BOUD_RATE"];

					// Compares with the text captured on Enter, so typing and restoring the same
					// value counts as unchanged.
					if (!_s.Text.Equals (oldValue)) {
						reg.status = RegisterStatus.Changed;

						long valId;
						// Text that does not parse as a long, such as "96a0", is replaced by "0"
						// before it is stored.
						if (!long.TryParse (_s.Text, out valId)) {
							_s.Text = "0";
						}
						// The text itself is stored as the register value, not the parsed number.
						reg.value = _s.Text;
						registers["BOUD_RATE"] = reg;

						// Red text on the field, a red reload button with "! Reload Settings !"
						// and the info text tell the user a reload is pending; the reload handler
						// turns these back.
						_s.ForeColor = Color.Red;
						Control.ControlCollection controls = getControls().Controls;
						((Button) controls.Find ("reloadSettings", true) [0]).ForeColor = Color.Red;
						((Button) controls.Find ("reloadSettings", true) [0]).Text = "! Reload Settings !";
						((Label) getControls().Controls.Find ("reloadSettingsInfoLabel", true) [0]).Text = "It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";

					} else {
						// No change: the register goes from Blocked to Unblocked and no write is
						// marked.
						reg.status = RegisterStatus.Unblocked;
						registers["BOUD_RATE"] = reg;
					}
				};
				tlpCOMM.Controls.Add (txtUserBaudrate, 1, cur);
			}

			// The baud caption is created after the handler that updates it; the handler finds it
			// by the name baudrateLbl when it runs, so the creation order does not matter.
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Name = "baudrateLbl";
			somethingsomething.Text = "0 baud";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 2, cur++);

			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Stop bits";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				TextBox txtStopBits = new Widgets.Components.BackColorChangingTextBox ();
				txtStopBits.AutoSize = true;
				txtStopBits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				txtStopBits.Name = "stopbits";
				txtStopBits.Text = "1";
				// Stop bits, data bits and parity are fixed read-only displays with no handlers.
				txtStopBits.ReadOnly = true;

				tlpCOMM.Controls.Add (txtStopBits, 1, cur++);
			}

			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Data bits";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				TextBox txtDataBits = new Widgets.Components.BackColorChangingTextBox ();
				txtDataBits.AutoSize = true;
				txtDataBits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				txtDataBits.ReadOnly = true;
				txtDataBits.Name = "databits";
				txtDataBits.Text = "8";

				tlpCOMM.Controls.Add (txtDataBits, 1, cur++);
			}
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Parity bits";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				TextBox txtParityBits = new Widgets.Components.BackColorChangingTextBox ();
				txtParityBits.AutoSize = true;
				txtParityBits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				txtParityBits.ReadOnly = true;
				txtParityBits.Name = "parity";
				txtParityBits.Text = "None";

				tlpCOMM.Controls.Add (txtParityBits, 1, cur++);
			}
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Response delay [ms]";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				TextBox txtResponseDelay = new Widgets.Components.BackColorChangingTextBox ();
				txtResponseDelay.AutoSize = true;
				txtResponseDelay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				txtResponseDelay.Name = "response";
				txtResponseDelay.Text = "0";
				// Focus blocks the REPLY_DELAY register.
				txtResponseDelay.Enter += delegate (object s, EventArgs e) {
					Reg reg = registers["REPLY_DELAY"];
					reg.status = RegisterStatus.Blocked;
					registers["REPLY_DELAY"] = reg;
				};
				// Leaving always marks the register Changed, even when the text was not edited.
				txtResponseDelay.Leave += delegate (object s, EventArgs e) {
					Reg reg = registers["REPLY_DELAY"];
					reg.status = RegisterStatus.Changed;
					ushort val = 0;
					// TryParse leaves 0 on failure, so text that is not a number or is above
					// 65535, such as "70000", stores 0.
					ushort.TryParse (((TextBox) s).Text, out val);
					reg.value = val;
					registers["REPLY_DELAY"] = reg;
				};
				tlpCOMM.Controls.Add (txtResponseDelay, 1, cur++);
			}

			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur++);
			tlpCOMM.SetColumnSpan (somethingsomething, 2);

			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Device Configuration";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur++);
			tlpCOMM.SetColumnSpan (somethingsomething, 2);

			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Modbus Address";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				// Read-only; there is no handler to edit the Modbus address on this page.
				TextBox txtModbusAddress = new Widgets.Components.BackColorChangingTextBox ();
				txtModbusAddress.AutoSize = true;
				txtModbusAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				txtModbusAddress.Name = "MODBUS_ADDRESS";
				txtModbusAddress.Text = "0";
				txtModbusAddress.ReadOnly = true;
				tlpCOMM.Controls.Add (txtModbusAddress, 1, cur++);
			}
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Protocol Type";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				TextBox ProtocolType = new TextBox ();
				ProtocolType.AutoSize = true;
				ProtocolType.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				ProtocolType.Name = "ProtocolType";
				ProtocolType.Text = LUX_SENSOR_DEFAULT_VALUE;
				ProtocolType.ReadOnly = true;

				tlpCOMM.Controls.Add (ProtocolType, 1, cur++);
			}
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur++);
			tlpCOMM.SetColumnSpan (somethingsomething, 2);

			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Statistics";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur++);
			tlpCOMM.SetColumnSpan (somethingsomething, 2);
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Received Messages";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				// Received, error and sent message counters, shown read-only and updated elsewhere
				// by their names.
				TextBox ReceivedMessages = new TextBox ();
				ReceivedMessages.AutoSize = true;
				ReceivedMessages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				ReceivedMessages.Name = "RECEIVED_MESSAGES";
				ReceivedMessages.Text = "0";
				ReceivedMessages.ReadOnly = true;

				tlpCOMM.Controls.Add (ReceivedMessages, 1, cur++);
			}
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Error Messages";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				TextBox ErrorMessages = new TextBox ();
				ErrorMessages.AutoSize = true;
				ErrorMessages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				ErrorMessages.Name = "ERROR_MESSAGES";
				ErrorMessages.Text = "0";
				ErrorMessages.ReadOnly = true;

				tlpCOMM.Controls.Add (ErrorMessages, 1, cur++);
			}
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Sent Messages";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				TextBox SentMessages = new TextBox ();
				SentMessages.AutoSize = true;
				SentMessages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				SentMessages.Name = "SENT_MESSAGES";
				SentMessages.Text = "0";
				SentMessages.ReadOnly = true;

				tlpCOMM.Controls.Add (SentMessages, 1, cur++);
			}
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur++);
			tlpCOMM.SetColumnSpan (somethingsomething, 2);

			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Info";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur++);
			tlpCOMM.SetColumnSpan (somethingsomething, 2);
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Uptime";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				// Uptime shown read-only under the name LIVE_TIME.
				TextBox LiveTime = new TextBox ();
				LiveTime.AutoSize = true;
				LiveTime.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				LiveTime.Name = "LIVE_TIME";
				LiveTime.Text = "0";
				LiveTime.ReadOnly = true;

				tlpCOMM.Controls.Add (LiveTime, 1, cur++);
			}
			somethingsomething = new Label ();
			somethingsomething.AutoSize = true;
			somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			somethingsomething.Text = "Firmware Version";
			somethingsomething.TextAlign = ContentAlignment.MiddleCenter;
			tlpCOMM.Controls.Add (somethingsomething, 0, cur);
			{
				// A label rather than a text box, showing "?.?" until code elsewhere sets the
				// version by the name FIRMWARE_VERSION.
				somethingsomething = new Label ();
				somethingsomething.AutoSize = true;
				somethingsomething.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				somethingsomething.Text = "?.?";
				somethingsomething.Name = "FIRMWARE_VERSION";
				somethingsomething.TextAlign = ContentAlignment.MiddleCenter;

				tlpCOMM.Controls.Add (somethingsomething, 1, cur++);
			}

			{
				// The button text and color are changed by the baud-rate Leave handler and
				// restored by its own Click handler, which finds itself through the sender.
				Button restButton = new Button ();
				restButton.AutoSize = true;
				restButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				restButton.Name = "reloadSettings";
				restButton.Text = "Reload Settings";
				restButton.Click += delegate (object s, EventArgs e) {
					// When the online switch is unchecked, data is written to the device first
					// after the user agrees; with online mode on, reloadModule runs straight away.
					if(!onlineSwitch.Checked) {
						if(MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
							if (!readWriteWorker.IsBusy) {
								// Runs the write in the background; reloadModule runs once the
								// write has finished.
								readWriteWorker.RunWorkerAsync(1);
								// Waits on the UI thread while the worker runs, pumping messages
								// with DoEvents so the window stays responsive and sleeping 10 ms
								// between checks to avoid a busy spin.
								while (readWriteWorker.IsBusy) {
									Application.DoEvents();
									Thread.Sleep(10);
								}
							} else {
								// If the worker is already busy, nothing is written and the reload
								// is cancelled.
								MessageBox.Show("Another read/write operation in progress. Please try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
								return;
							}
						} else {
							// Declining the prompt cancels the reload, leaving the pending-reload
							// markers as they were.
							MessageBox.Show("Reload module action aborted.", "Abort", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							return;
						}
					}
					// Runs only after the write above has finished, or directly when online mode
					// was on.
					reloadModule ();

					// Resets text color only for text boxes and combo boxes that are direct
					// children of tlpCOMM, which covers the red baud-rate field.
					foreach (Control co in tlpCOMM.Controls) {
						if (co is TextBox) {
							((TextBox)co).ForeColor = Color.Black;
						}
						if (co is ComboBox) {
							((ComboBox) co).ForeColor = Color.Black;
						}
					}

					((Button) s).Text = "Reload Settings";
					((Button) s).ForeColor = Color.Black;
					((Label) getControls().Controls.Find("reloadSettingsInfoLabel",true)[0]).Text = string.Empty;
				};

				// Button in column 1 and its info label in column 2 of the same final row, with
				// cur advanced once by the label's Add.
				tlpCOMM.Controls.Add (restButton, 1, cur);

				// Empty until the baud-rate Leave handler writes a red reminder into it; the
				// reload handler clears it again.
				Label reloadSettingsInfoLabel = new Label ();
				reloadSettingsInfoLabel.AutoSize = true;
				reloadSettingsInfoLabel.Anchor = AnchorStyles.Left;
				reloadSettingsInfoLabel.Name = "reloadSettingsInfoLabel";
				reloadSettingsInfoLabel.Text = string.Empty;
				reloadSettingsInfoLabel.ForeColor = Color.Red;

				tlpCOMM.Controls.Add(reloadSettingsInfoLabel, 2, cur++);
			}
			// The RS485 grid is attached last, after the reload button that refers to it has been
			// wired.
			rs485Page.Controls.Add(tlpCOMM);

			#endregion

			// The finished TabControl, with all pages and handlers, is handed over here; nothing
			// built above reaches the screen before this call.
			addControl (tc);
		}
	}
}
