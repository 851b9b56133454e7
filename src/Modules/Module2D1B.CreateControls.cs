/*
 * Builds the module's whole configuration interface as one TabControl. Its pages cover two DALI
 * lighting channels, a Blind page present only when is2D1B, sensor inputs, switch inputs, digital
 * outputs and RS485 settings. Editable controls either use the shared textBoxEnter and
 * textBoxLeave handlers or lambdas that read an entry from the shared registers collection, change
 * the whole value or single bits, mark it Blocked or Changed and store it back; command buttons
 * call sendHighToDevice instead. Most change handlers update their own caption first and then
 * return when silentUpdate is true, so changes made in that state leave registers untouched.
 * Several handlers use a control's Name as the register key, derive the key from it, or find peers
 * by name through getControls(), so names must stay unique and match those keys. createPanel runs
 * first, and the finished TabControl is handed to addControl only after every page is populated.
 */
using MixConfigurator.Widgets.Components;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MixConfigurator.Modules {
	public partial class Module2D1B : Module {

		/// <summary>
		/// Method creating all controls on dynamic plugin panel.
		/// </summary>
		protected void createControls() {

			// add main panel to the element
			createPanel();

			// TC - tab control
			TabControl tc = new TabControl();
			// One TabControl holds every page built below. Pages are added in creation order, so
			// the tab indices run Lighting 1, Lighting 2, Blind (only when is2D1B), Sensors,
			// Switches, Digital Outputs and RS485 Configuration. Inserting or reordering a page
			// shifts every later index.
			tc.Name = "TabControl";
			tc.Dock = DockStyle.Fill;
			// currentPage follows the selected tab index on each change. The Blind tab exists only
			// when is2D1B, so the same index names a different page on the two variants. For
			// example, index 2 is Blind on one variant and Sensors on the other, and index 6
			// exists only on the is2D1B variant.
			tc.SelectedIndexChanged += new System.EventHandler((a, b) => {
				currentPage = tc.SelectedIndex;
			});
			// baseOffset is a running row cursor shared by the Lighting 1, Lighting 2, Blind and
			// Sensors tables and reset only before the RS485 page, so each table starts where the
			// previous one stopped. Traced: the Lighting 1 mode row is row 0, its heading row 1
			// and its buttons row 2; the Lighting 2 mode row is row 3, heading row 4, buttons row
			// 5. The Sensors header is then row 19 with the Blind tab and row 6 without it.
			int baseOffset = 0;
			// tlbl is a scratch variable that is pointed at a fresh Label before each use. Each
			// label already added stays in the Controls collection of the table it went into, so
			// reassigning the variable does not remove or change earlier labels.
			Label tlbl = new Label();

			// TLP - table layout panel
			#region Lighting 1

			// -------------
			// 021
			// TP1 - tab page for lighting
			TabPage tp1 = new FocusableTabPage();
			// AutoScroll gives the page scroll bars when its content, mainly the sixteen-row
			// ballast grid further down, is taller or wider than the visible page area.
			tp1.Name = "tpLIGHTING1";
			tp1.Text = "Lighting 1";
			tp1.AutoScroll = true;
			tc.TabPages.Add(tp1);

			// The outer table stacks three sub-tables in column 0: the lighting mode table at row
			// 0, the on/off buttons table at row 1 and the table holding the DALI 1 network group
			// box at row 2. Its own rows are fixed cell positions and do not use baseOffset.
			TableLayoutPanel tlp1 = new FocusableTableLayoutPanel();
			tlp1.Name = "tlpLIGHTING1";
			tlp1.AutoSize = true;
			tlp1.ColumnCount = 3;
			for (int i = 0; i < tlp1.ColumnCount; i++) {
				tlp1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp1.Padding = new Padding(10);
			tlp1.Location = new Point(0, 0);
			// RowCount 20 only seeds twenty AutoSize row styles, matching the twenty AutoSize
			// column-style pattern above. Tables that place controls beyond row 19, such as the
			// DALI network table whose last statistics row is row 44, rely on the
			// TableLayoutPanel's default growth, which adds rows as controls are placed further
			// down.
			tlp1.RowCount = 20;
			for (int i = 0; i < tlp1.RowCount; i++) {
				tlp1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			//////////////

			// TLP111 - lighting mode
			TableLayoutPanel tlp111 = new FocusableTableLayoutPanel();
			// The mode sub-table's label and read-only text box share one row. The text box spans
			// columns 1 and 2, so the table's three columns hold only two visible cells.
			tlp111.Name = "tlpLIGHTING_UP_SMALL";
			tlp111.AutoSize = true;
			tlp111.ColumnCount = 3;
			for (int i = 0; i < tlp111.ColumnCount; i++) {
				tlp111.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp111.Padding = new Padding(10);
			tlp111.Location = new Point(0, 0);
			tlp111.RowCount = 20;
			for (int i = 0; i < tlp111.RowCount; i++) {
				tlp111.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Right;
			tlbl.Text = "Lighting Mode";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// The label is placed at the current baseOffset without advancing it, so the value box
			// added next lands on the same row. Only the value's Add post-increments the cursor,
			// moving it from 0 to 1 for the next table.
			tlp111.Controls.Add(tlbl, 0, baseOffset);

			TextBox t111 = new BackColorChangingTextBox();
			t111.AutoSize = true;
			t111.Anchor = AnchorStyles.Right;
			t111.Name = "LIGHTING_1_MODE";
			// The mode box starts read-only with the text Unknown, so the user cannot edit it and
			// it shows Unknown until other code replaces the text.
			t111.Text = "Unknown";
			t111.ReadOnly = true;
			tlp111.Controls.Add(t111, 1, baseOffset++);
			// Spanning two columns lets the mode text box use the width of columns 1 and 2
			// together, next to the single-column label in column 0.
			tlp111.SetColumnSpan(t111, 2);

			tlp1.Controls.Add(tlp111, 0, 0);

			////////////////

			// TLP12 - lighting buttons
			TableLayoutPanel tlp12 = new FocusableTableLayoutPanel();
			tlp12.Name = "tlpLIGHTING_UP";
			tlp12.AutoSize = true;
			tlp12.ColumnCount = 4;
			for (int i = 0; i < tlp12.ColumnCount; i++) {
				tlp12.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp12.Padding = new Padding(10);
			tlp12.Location = new Point(0, 0);
			tlp12.RowCount = 20;
			for (int i = 0; i < tlp12.RowCount; i++) {
				tlp12.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			// The buttons sub-table has four columns: the LED in column 0 and the ON and OFF
			// buttons in columns 1 and 2, with the heading above them in column 0.
			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Digital Lighting Control";
			tlbl.Name = "DIGITAL_LIGHTING_CONTROL_1";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// The heading takes row 1 of this table and advances the shared cursor to 2. The LED
			// and both buttons below therefore share row 2, and row 0 of this sub-table holds no
			// control.
			tlp12.Controls.Add(tlbl, 0, baseOffset++);

			// LED + BUTTONS
			SFAR.LED.LED l1 = new SFAR.LED.LED();
			l1.Name = "LIGHTING_1_CURRENT_STATUS_LED";
			l1.ColorOn = Color.LimeGreen;
			// Anchor None centres the LED in its table cell instead of stretching it, unlike the
			// buttons anchored on all four sides, which fill their cells.
			l1.Anchor = AnchorStyles.None;
			tlp12.Controls.Add(l1, 0, baseOffset);

			Button b11 = new Button();
			b11.AutoSize = true;
			b11.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b11.Name = "DALI_1_LIGHTING_ON";
			b11.Text = "Lighting 1 ON";
			// Both lighting buttons send to the same register, DALI_COIL_REG_2_LIGHTING_1, and
			// differ only in the number passed to sendHighToDevice: 1 for ON, 2 for OFF. The DALI
			// 1 network buttons further down use this same register with the numbers 11 to 15.
			// Lighting 2 mirrors all of these numbers on DALI_COIL_REG_3.
			b11.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_2_LIGHTING_1", 1);
			});
			tlp12.Controls.Add(b11, 1, baseOffset);

			Button b12 = new Button();
			b12.AutoSize = true;
			b12.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b12.Name = "DALI_1_LIGHTING_OFF";
			b12.Text = "Lighting 1 OFF";
			b12.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_2_LIGHTING_1", 2);
			});
			// The OFF button's Add post-increments baseOffset from 2 to 3, so the Lighting 2 mode
			// row, built later in another table, starts at row 3.
			tlp12.Controls.Add(b12, 2, baseOffset++);

			tlp1.Controls.Add(tlp12, 0, 1);

			//////////////

			// TLP13 - DALI 1 NETWORK
			TableLayoutPanel tlp13 = new FocusableTableLayoutPanel();
			// tlp13 only wraps the DALI 1 group box. That box is added without a cell position and
			// spans two columns, and tlp13 itself becomes row 2 of the outer table.
			tlp13.Name = "tlpLIGHTING_DOWN";
			tlp13.AutoSize = true;
			tlp13.ColumnCount = 3;
			for (int i = 0; i < tlp13.ColumnCount; i++) {
				tlp13.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp13.Padding = new Padding(10);
			tlp13.Location = new Point(0, 0);
			tlp13.RowCount = 20;
			for (int i = 0; i < tlp13.RowCount; i++) {
				tlp13.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			GroupBox lighting1GroupBox = new GroupBox();
			lighting1GroupBox.AutoSize = true;
			lighting1GroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lighting1GroupBox.Name = "lighting1GroupBox";
			// The group box caption names the network. All of its content is the six-column table
			// tlp131, which is added to the box part way through its construction.
			lighting1GroupBox.Text = "DALI 1 Network";

			TableLayoutPanel tlp131 = new FocusableTableLayoutPanel();
			tlp131.Name = "tlpDali1Network";
			tlp131.AutoSize = true;
			// Six columns are needed for the ballast grid, which places the address, actual level,
			// setpoint, minimum, maximum and blink cells in columns 0 to 5. The other rows of this
			// table use at most columns 0 to 2.
			tlp131.ColumnCount = 6;
			for (int i = 0; i < tlp131.ColumnCount; i++) {
				tlp131.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp131.Padding = new Padding(10);
			tlp131.Location = new Point(0, 0);
			tlp131.RowCount = 20;
			for (int i = 0; i < tlp131.RowCount; i++) {
				tlp131.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			// layoutOffset is a separate row cursor for the network table, independent of
			// baseOffset. Headings and spacers advance it themselves; label and value pairs
			// advance it on the value. Traced: Switch heading 0, Switch Type 1, Switch Control 2,
			// spacer 3, Ballasts Discovery 4, count 5, progress 6, the four discovery and delete
			// buttons 7 to 10, spacer 11, Ballasts Control 12, ON/OFF 13, Dimming 14, spacer 15,
			// ballast header 16.
			int layoutOffset = 0;

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Switch";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			// Section headings span columns 0 and 1 rather than sitting in column 0 alone, so
			// their text width is spread over two AutoSize columns instead of sizing column 0 by
			// itself.
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Switch Type";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			// Switch type and switch control are read-only boxes that start as Unknown. They take
			// no Enter or Leave handlers, so editing them never produces a register change.
			TextBox t131 = new BackColorChangingTextBox();
			t131.AutoSize = true;
			t131.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t131.Name = "DALI_1_SWITCH_TYPE";
			t131.Text = "Unknown";
			t131.ReadOnly = true;
			tlp131.Controls.Add(t131, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Switch Control";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t132 = new BackColorChangingTextBox();
			t132.AutoSize = true;
			t132.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t132.Name = "DALI_1_SWITCH_CONTROL";
			t132.Text = "Unknown";
			t132.ReadOnly = true;
			tlp131.Controls.Add(t132, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// A label with no text acts as a spacer row between sections. It still advances
			// layoutOffset and spans two columns like a heading.
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballasts Discovery";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Number Of Ballasts Discovered";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t134 = new BackColorChangingTextBox();
			t134.AutoSize = true;
			t134.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t134.Name = "DALI_1_NUMBER_OF_BALLASTS_DISCOVERED";
			// The discovered-ballast count and the discovery progress start at 0 and are
			// read-only. They sit on rows 5 and 6 of the network table.
			t134.Text = "0";
			t134.ReadOnly = true;
			tlp131.Controls.Add(t134, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Discovery Progress";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t135 = new BackColorChangingTextBox();
			t135.AutoSize = true;
			t135.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t135.Name = "DALI_1_DISCOVERY_PROGRESS";
			t135.Text = "0";
			t135.ReadOnly = true;
			tlp131.Controls.Add(t135, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Discovery New";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			Button b136 = new Button();
			b136.AutoSize = true;
			b136.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b136.Name = "DALI_1_DISCOVERY_NEW";
			b136.Text = "Discovery New";
			// Each of the four discovery and delete buttons calls sendHighToDevice on
			// DALI_COIL_REG_2_LIGHTING_1 with its own number: 12 for Discovery New, 13 for
			// Replace, 14 for Add and 15 for Delete Short Addresses. Ballasts Reset further down
			// uses 11. None of these buttons touches the registers collection directly.
			b136.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_2_LIGHTING_1", 12);
			});
			tlp131.Controls.Add(b136, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Discovery Replace";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			Button b137 = new Button();
			b137.AutoSize = true;
			b137.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b137.Name = "DALI_1_DISCOVERY_REPLACE";
			b137.Text = "Discovery Replace";
			b137.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_2_LIGHTING_1", 13);
			});
			tlp131.Controls.Add(b137, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Discovery Add";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			Button b138 = new Button();
			b138.AutoSize = true;
			b138.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b138.Name = "DALI_1_DISCOVERY_ADD";
			b138.Text = "Discovery Add";
			b138.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_2_LIGHTING_1", 14);
			});
			tlp131.Controls.Add(b138, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Delete Short Addresses";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			Button b139 = new Button();
			b139.AutoSize = true;
			b139.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b139.Name = "DALI_1_DELETE_SHORT_ADDRESSES";
			b139.Text = "Delete Short Addresses";
			b139.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_2_LIGHTING_1", 15);
			});
			tlp131.Controls.Add(b139, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballasts Control";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "ON/OFF State";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			SFAR.LED.LED l135 = new SFAR.LED.LED();
			// The ON/OFF row puts a status LED in column 1 and the toggle in column 2 of row 13,
			// so the row has three cells while the heading rows around it span two.
			l135.Name = "ON_OFF_STATE_1_CURRENT_STATUS_LED";
			l135.ColorOn = Color.LimeGreen;
			l135.Anchor = AnchorStyles.None;
			tlp131.Controls.Add(l135, 1, layoutOffset);

			CheckBox c135 = new CheckBox();
			c135.AutoSize = true;
			c135.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			c135.Name = "ON_OFF_STATE";
			// Appearance.Button draws the check box as a push toggle. Its caption starts as OFF
			// and is kept in step with the checked state by the handler below.
			c135.Appearance = Appearance.Button;
			c135.Text = "OFF";
			c135.TextAlign = ContentAlignment.MiddleCenter;
			c135.CheckedChanged += new System.EventHandler((a, b) => {
				// The caption is switched before the silentUpdate check. A state set while
				// silentUpdate is true still shows ON or OFF correctly, and only the register
				// write that follows is skipped.
				if ((a as CheckBox).Checked)
					(a as CheckBox).Text = "ON";
				else
					(a as CheckBox).Text = "OFF";
				if (silentUpdate) return;
				Control.ControlCollection cc = getControls().Controls;

				Reg tempReg = registers["DALI_COIL_REG_2_LIGHTING_1"];
				// The register value is first turned into text and then parsed, so it must print
				// as a whole number. Only bit 0 is touched and all other bits are kept. An
				// unchecked toggle sets the bit and a checked one clears it: value 6 becomes 7
				// when the toggle is unchecked, and 7 becomes 6 when it is checked.
				int outByte = Convert.ToInt32(tempReg.value.ToString());
				if (!(a as CheckBox).Checked)
					outByte = outByte | 0x01; // ON
				else
					outByte = outByte & ~0x01; // OFF

				tempReg.value = outByte;
				// The handler marks the entry Changed and stores it back under the same key. This
				// read, modify, store pattern is used by every register handler in this method.
				tempReg.status = RegisterStatus.Changed;
				registers["DALI_COIL_REG_2_LIGHTING_1"] = tempReg;
			});
			tlp131.Controls.Add(c135, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Dimming State";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t136 = new BackColorChangingTextBox();
			t136.AutoSize = true;
			t136.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t136.Name = "DALI_1_BROADCAST_SETPOINT";
			t136.Text = "0";
			// The dimming setpoint uses the shared textBoxEnter and textBoxLeave handlers rather
			// than an inline lambda. The [0-254] label beside it only displays the range and
			// performs no check on the entered text.
			t136.Enter += textBoxEnter;
			t136.Leave += textBoxLeave;
			tlp131.Controls.Add(t136, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 2, layoutOffset++);

			// tlp131 is put into the group box here, while more rows are still to be added to it.
			// The later Adds still go into tlp131, which is now a child of the box. Location (10,
			// 15) offsets the table from the group box's top-left corner.
			lighting1GroupBox.Controls.Add(tlp131);
			tlp131.Location = new Point(10, 15);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// This spacer takes row 15 and moves the cursor to 16, where the ballast grid header
			// row goes.
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballast Address";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// The header row's six labels are placed in columns 0 to 5 of row 16 without advancing
			// layoutOffset. The loop below places its rows relative to this same value.
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Actual Level [0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Setpoint [0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 2, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Minimum [0-253]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 3, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Maximum [1-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 4, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Blink";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 5, layoutOffset);

			// Sixteen ballast rows, addresses 0 to 15, go at layoutOffset + 1 to layoutOffset +
			// 16, which is rows 17 to 32 here. layoutOffset itself is not advanced inside the
			// loop. Every control in a row carries its address in its name, for example
			// DALI_1_BALLAST_5_SETPOINT.
			for (int i = 0; i < 16; i++) {
				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = i.ToString();
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp131.Controls.Add(tlbl, 0, layoutOffset + (1 + i));

				TextBox tbBallastStatus = new BackColorChangingTextBox();
				tbBallastStatus.AutoSize = true;
				tbBallastStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBallastStatus.Name = string.Format("DALI_1_BALLAST_{0}_STATUS", i);
				tbBallastStatus.Text = "0";
				// Actual level is read-only, while the setpoint, minimum and maximum boxes use the
				// shared focus handlers. Their ranges appear only in the header labels.
				tbBallastStatus.ReadOnly = true;
				tlp131.Controls.Add(tbBallastStatus, 1, layoutOffset + (1 + i));

				TextBox tbBallastSetpoint = new BackColorChangingTextBox();
				tbBallastSetpoint.AutoSize = true;
				tbBallastSetpoint.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBallastSetpoint.Name = string.Format("DALI_1_BALLAST_{0}_SETPOINT", i);
				tbBallastSetpoint.Text = "0";
				tbBallastSetpoint.Enter += textBoxEnter;
				tbBallastSetpoint.Leave += textBoxLeave;
				tlp131.Controls.Add(tbBallastSetpoint, 2, layoutOffset + (1 + i));

				TextBox tbBallastMinimum = new BackColorChangingTextBox();
				tbBallastMinimum.AutoSize = true;
				tbBallastMinimum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBallastMinimum.Name = string.Format("DALI_1_BALLAST_{0}_MINIMUM", i);
				tbBallastMinimum.Text = "0";
				tbBallastMinimum.Enter += textBoxEnter;
				tbBallastMinimum.Leave += textBoxLeave;
				tlp131.Controls.Add(tbBallastMinimum, 3, layoutOffset + (1 + i));

				TextBox tbBallastMaximum = new BackColorChangingTextBox();
				tbBallastMaximum.AutoSize = true;
				tbBallastMaximum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBallastMaximum.Name = string.Format("DALI_1_BALLAST_{0}_MAXIMUM", i);
				tbBallastMaximum.Text = "0";
				tbBallastMaximum.Enter += textBoxEnter;
				tbBallastMaximum.Leave += textBoxLeave;
				tlp131.Controls.Add(tbBallastMaximum, 4, layoutOffset + (1 + i));

				ComboBox cb1 = new ComboBox();
				cb1.AutoSize = true;
				cb1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				cb1.Name = string.Format("DALI_1_BALLAST_{0}_BLINK", i);
				cb1.Items.AddRange(new object[] { "OFF", "ON" });
				// Index 0 is OFF and index 1 is ON. Selecting index 0 here happens before the
				// SelectedIndexChanged handler is attached, so this initial selection does not run
				// it.
				cb1.SelectedIndex = 0;
				cb1.Enter += new System.EventHandler((s, e) => {
					// Focusing any of the sixteen blink selectors marks the single shared
					// DALI_1_BALLAST_BLINK register Blocked. Unlike the change handler, this runs
					// even while silentUpdate is true.
					Reg blkReg = registers["DALI_1_BALLAST_BLINK"];
					blkReg.status = Module.RegisterStatus.Blocked;
					registers["DALI_1_BALLAST_BLINK"] = blkReg;
				});
				cb1.SelectedIndexChanged += new System.EventHandler((s, e) => {
					if (silentUpdate) return;
					// The ballast address is parsed from the combo box name rather than taken from
					// i, because every handler created in this for loop shares one loop variable,
					// which holds 16 once the loop has finished. Splitting on '_' yields DALI, 1,
					// BALLAST, address, BLINK, so element 3 of DALI_1_BALLAST_7_BLINK is 7.
					i = Convert.ToInt32((s as ComboBox).Name.Split('_')[3]);
					Reg tempReg = registers["DALI_1_BALLAST_BLINK"];
					int outValue = Convert.ToInt32(tempReg.value.ToString());

					// Each ballast owns one bit of the blink register. ON sets bit i and OFF
					// clears it, leaving the other bits as they are. Starting from 0, ballast 3
					// set to ON gives 8; ballast 0 set to ON then gives 9; ballast 3 back to OFF
					// leaves 1.
					if ((s as ComboBox).SelectedIndex != 0)
						outValue = outValue | (1 << i); // set
					else
						outValue = outValue & ~(1 << i); // unset

					tempReg.status = Module.RegisterStatus.Changed;
					tempReg.value = outValue;
					registers["DALI_1_BALLAST_BLINK"] = tempReg;
				});
				// Marking the wheel event as handled stops the combo box's own wheel handling.
				// Scrolling the page with the pointer over a blink selector then does not change
				// its selection, so no register write follows.
				cb1.MouseWheel += new MouseEventHandler((s, e) => ((HandledMouseEventArgs)e).Handled = true);
				tlp131.Controls.Add(cb1, 5, layoutOffset + (1 + i));
			}

			// The cursor jumps past the header row and the sixteen ballast rows in one step,
			// moving from 16 to 33. The spacer before Ballasts Configurations takes row 33.
			layoutOffset += 17;

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballasts Configurations";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Fade Rate";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// Traced from 33: spacer 33, Ballasts Configurations 34, Fade Rate 35, Fade Time 36,
			// Power On Level 37, System Failure Level 38, Ballasts Reset 39, spacer 40, Statistics
			// 41, and the three frame counters on rows 42 to 44.
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t13a = new BackColorChangingTextBox();
			t13a.AutoSize = true;
			t13a.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t13a.Name = "DALI_1_FADE_RATE";
			t13a.Text = "0";
			t13a.Enter += textBoxEnter;
			t13a.Leave += textBoxLeave;
			// The four configuration values use the shared focus handlers. The range labels in
			// column 2, [1-15], [0-15] and [0-254] twice, are display only.
			tlp131.Controls.Add(t13a, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[1-15]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Fade Time";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t13b = new BackColorChangingTextBox();
			t13b.AutoSize = true;
			t13b.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t13b.Name = "DALI_1_FADE_TIME";
			t13b.Text = "0";
			t13b.Enter += textBoxEnter;
			t13b.Leave += textBoxLeave;
			tlp131.Controls.Add(t13b, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[0-15]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Power On Level";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t13c = new BackColorChangingTextBox();
			t13c.AutoSize = true;
			t13c.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t13c.Name = "DALI_1_POWER_ON_LEVEL";
			t13c.Text = "0";
			t13c.Enter += textBoxEnter;
			t13c.Leave += textBoxLeave;
			tlp131.Controls.Add(t13c, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "System Failure Level";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t13d = new BackColorChangingTextBox();
			t13d.AutoSize = true;
			t13d.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t13d.Name = "DALI_1_SYSTEM_FAILURE_LEVEL";
			t13d.Text = "0";
			t13d.Enter += textBoxEnter;
			t13d.Leave += textBoxLeave;
			tlp131.Controls.Add(t13d, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballasts Reset";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			Button b13a = new Button();
			b13a.AutoSize = true;
			b13a.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b13a.Name = "DALI_1_BALLASTS_RESET";
			b13a.Text = "Ballasts Reset";
			b13a.Click += new System.EventHandler((s, e) => {
				// Ballasts Reset sends 11 on DALI_COIL_REG_2_LIGHTING_1, the same register as the
				// discovery buttons above.
				sendHighToDevice(true, @"DALI_COIL_REG_2_LIGHTING_1", 11);
			});
			tlp131.Controls.Add(b13a, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Statistics";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset++);
			tlp131.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Received Frames";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t13e = new BackColorChangingTextBox();
			t13e.AutoSize = true;
			t13e.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t13e.Name = "DALI_1_RECEIVED_FRAMES";
			t13e.Text = "0";
			t13e.ReadOnly = true;
			// The frame counters are read-only and start at 0. The error counter's name is spelled
			// DALI_1_ERORR_FRAMES, and that exact spelling is its Name.
			tlp131.Controls.Add(t13e, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Error Frames";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t13f = new BackColorChangingTextBox();
			t13f.AutoSize = true;
			t13f.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t13f.Name = "DALI_1_ERORR_FRAMES";
			t13f.Text = "0";
			t13f.ReadOnly = true;
			tlp131.Controls.Add(t13f, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Transmitted Frames";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp131.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t13g = new BackColorChangingTextBox();
			t13g.AutoSize = true;
			t13g.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t13g.Name = "DALI_1_TRANSMITTED_FRAMES";
			t13g.Text = "0";
			t13g.ReadOnly = true;
			tlp131.Controls.Add(t13g, 1, layoutOffset++);

			// Add without a cell position puts the group box in the next free cell, which is
			// column 0, row 0 of the still empty tlp13. It then spans two columns.
			tlp13.Controls.Add(lighting1GroupBox);
			tlp13.SetColumnSpan(lighting1GroupBox, 2);

			tlp1.Controls.Add(tlp13, 0, 2);

			// The outer table goes onto the page last. By this point it already holds all three
			// sub-tables, and the whole Lighting 1 tree is complete.
			tp1.Controls.Add(tlp1);

			#endregion

			// -------------
			// 022
			#region Lighting 2

			// TP2 - tab page for lighting
			TabPage tp2 = new FocusableTabPage();
			// Lighting 2 repeats the Lighting 1 layout with DALI_2 control names and the register
			// DALI_COIL_REG_3 in place of DALI_COIL_REG_2_LIGHTING_1. Its buttons table is created
			// before the mode table but added after it.
			tp2.Name = "tpLIGHTING2";
			tp2.Text = "Lighting 2";
			tp2.AutoScroll = true;
			tc.TabPages.Add(tp2);

			TableLayoutPanel tlp2 = new FocusableTableLayoutPanel();
			tlp2.Name = "tlpLIGHTING2";
			tlp2.AutoSize = true;
			tlp2.ColumnCount = 3;
			for (int i = 0; i < tlp2.ColumnCount; i++) {
				tlp2.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp2.Padding = new Padding(10);
			tlp2.Location = new Point(0, 0);
			tlp2.RowCount = 20;
			for (int i = 0; i < tlp2.RowCount; i++) {
				tlp2.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			//////////////

			// TLP2U - lighting buttons
			TableLayoutPanel tlp2u = new FocusableTableLayoutPanel();
			tlp2u.Name = "tlpLIGHTING_UP2";
			tlp2u.AutoSize = true;
			tlp2u.ColumnCount = 4;
			for (int i = 0; i < tlp2u.ColumnCount; i++) {
				tlp2u.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp2u.Padding = new Padding(10);
			tlp2u.Location = new Point(0, 0);
			tlp2u.RowCount = 20;
			for (int i = 0; i < tlp2u.RowCount; i++) {
				tlp2u.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			// TLP211 - lighting mode
			TableLayoutPanel tlp211 = new FocusableTableLayoutPanel();
			tlp211.Name = "tlpLIGHTING_UP_SMALL2";
			tlp211.AutoSize = true;
			tlp211.ColumnCount = 3;
			for (int i = 0; i < tlp211.ColumnCount; i++) {
				tlp211.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp211.Padding = new Padding(10);
			tlp211.Location = new Point(0, 0);
			tlp211.RowCount = 20;
			for (int i = 0; i < tlp211.RowCount; i++) {
				tlp211.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Right;
			tlbl.Text = "Lighting Mode";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// baseOffset is 3 here, carried over from the Lighting 1 tables. The mode label and
			// box therefore sit on row 3 of tlp211, and the cursor moves to 4.
			tlp211.Controls.Add(tlbl, 0, baseOffset);

			TextBox t211 = new BackColorChangingTextBox();
			t211.AutoSize = true;
			t211.Anchor = AnchorStyles.Right;
			t211.Name = "LIGHTING_2_MODE";
			t211.Text = "Unknown";
			t211.ReadOnly = true;
			tlp211.Controls.Add(t211, 1, baseOffset++);
			tlp211.SetColumnSpan(t211, 2);

			tlp2.Controls.Add(tlp211, 0, 0);

			////////////////

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Digital Lighting Control";
			tlbl.Name = "DIGITAL_LIGHTING_CONTROL_2";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// The heading takes row 4 and the LED and both buttons share row 5. The cursor is left
			// at 6 for the Blind or Sensors table.
			tlp2u.Controls.Add(tlbl, 0, baseOffset++);

			// LED + BUTTONS
			SFAR.LED.LED l2 = new SFAR.LED.LED();
			l2.Name = "LIGHTING_2_CURRENT_STATUS_LED";
			l2.ColorOn = Color.LimeGreen;
			l2.Anchor = AnchorStyles.None;
			tlp2u.Controls.Add(l2, 0, baseOffset);

			Button b21 = new Button();
			b21.AutoSize = true;
			b21.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b21.Name = "DALI_2_LIGHTING_ON";
			b21.Text = "Lighting 2 ON";
			b21.Click += new System.EventHandler((s, e) => {
				// The ON and OFF buttons send 1 and 2 on DALI_COIL_REG_3, the same numbers that
				// Lighting 1 sends on its own register.
				sendHighToDevice(true, @"DALI_COIL_REG_3", 1);
			});
			tlp2u.Controls.Add(b21, 1, baseOffset);

			Button b22 = new Button();
			b22.AutoSize = true;
			b22.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b22.Name = "DALI_2_LIGHTING_OFF";
			b22.Text = "Lighting 2 OFF";
			b22.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_3", 2);
			});
			tlp2u.Controls.Add(b22, 2, baseOffset++);

			tlp2.Controls.Add(tlp2u, 0, 1);

			//////////////

			// TLP2D - DALI 2 NETWORK
			TableLayoutPanel tlp2d = new FocusableTableLayoutPanel();
			tlp2d.Name = "tlpLIGHTING_DOWN_2";
			tlp2d.AutoSize = true;
			tlp2d.ColumnCount = 3;
			for (int i = 0; i < tlp2d.ColumnCount; i++) {
				tlp2d.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp2d.Padding = new Padding(10);
			tlp2d.Location = new Point(0, 0);
			tlp2d.RowCount = 20;
			for (int i = 0; i < tlp2d.RowCount; i++) {
				tlp2d.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			GroupBox lighting2GroupBox = new GroupBox();
			lighting2GroupBox.AutoSize = true;
			lighting2GroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lighting2GroupBox.Name = "lighting2GroupBox";
			lighting2GroupBox.Text = "DALI 2 Network";

			TableLayoutPanel tlp21 = new FocusableTableLayoutPanel();
			tlp21.Name = "tlpDali2Network";
			tlp21.AutoSize = true;
			tlp21.ColumnCount = 6;
			for (int i = 0; i < tlp21.ColumnCount; i++) {
				tlp21.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp21.Padding = new Padding(10);
			tlp21.Location = new Point(0, 0);
			tlp21.RowCount = 20;
			for (int i = 0; i < tlp21.RowCount; i++) {
				tlp21.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			// layoutOffset is reset to 0, so the DALI 2 table uses exactly the rows traced for
			// DALI 1: ballast header at 16, ballasts at rows 17 to 32, and the last statistics row
			// at 44.
			layoutOffset = 0;

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Switch";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Switch Type";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t231 = new BackColorChangingTextBox();
			t231.AutoSize = true;
			t231.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t231.Name = "DALI_2_SWITCH_TYPE";
			t231.Text = "Unknown";
			t231.ReadOnly = true;
			tlp21.Controls.Add(t231, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Switch Control";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t232 = new BackColorChangingTextBox();
			t232.AutoSize = true;
			t232.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t232.Name = "DALI_2_SWITCH_CONTROL";
			t232.Text = "Unknown";
			t232.ReadOnly = true;
			tlp21.Controls.Add(t232, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballasts Discovery";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Number Of Ballasts Discovered";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t233 = new BackColorChangingTextBox();
			t233.AutoSize = true;
			t233.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t233.Name = "DALI_2_NUMBER_OF_BALLASTS_DISCOVERED";
			t233.Text = "0";
			t233.ReadOnly = true;
			tlp21.Controls.Add(t233, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Discovery Progress";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t234 = new BackColorChangingTextBox();
			t234.AutoSize = true;
			t234.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t234.Name = "DALI_2_DISCOVERY_PROGRESS";
			t234.Text = "0";
			t234.ReadOnly = true;
			tlp21.Controls.Add(t234, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Discovery New";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			Button b235 = new Button();
			b235.AutoSize = true;
			b235.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b235.Name = "DALI_2_DISCOVERY_NEW";
			b235.Text = "Discovery New";
			b235.Click += new System.EventHandler((s, e) => {
				// The DALI 2 discovery buttons send 12 to 15 and Ballasts Reset sends 11, all on
				// DALI_COIL_REG_3, mirroring the DALI 1 numbers.
				sendHighToDevice(true, @"DALI_COIL_REG_3", 12);
			});
			tlp21.Controls.Add(b235, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Discovery Replace";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			Button b236 = new Button();
			b236.AutoSize = true;
			b236.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b236.Name = "DALI_2_DISCOVERY_REPLACE";
			b236.Text = "Discovery Replace";
			b236.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_3", 13);
			});
			tlp21.Controls.Add(b236, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Discovery Add";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			Button b237 = new Button();
			b237.AutoSize = true;
			b237.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b237.Name = "DALI_2_DISCOVERY_ADD";
			b237.Text = "Discovery Add";
			b237.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_3", 14);
			});
			tlp21.Controls.Add(b237, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Delete Short Addresses";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			Button b238 = new Button();
			b238.AutoSize = true;
			b238.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b238.Name = "DALI_2_DELETE_SHORT_ADDRESSES";
			b238.Text = "Delete Short Addresses";
			b238.Click += new System.EventHandler((s, e) => {
				sendHighToDevice(true, @"DALI_COIL_REG_3", 15);
			});
			tlp21.Controls.Add(b238, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballasts Control";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "ON/OFF State";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			SFAR.LED.LED l235 = new SFAR.LED.LED();
			l235.Name = "ON_OFF_STATE_2_CURRENT_STATUS_LED";
			l235.ColorOn = Color.LimeGreen;
			l235.Anchor = AnchorStyles.None;
			tlp21.Controls.Add(l235, 1, layoutOffset);

			CheckBox c235 = new CheckBox();
			c235.AutoSize = true;
			c235.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// This toggle's name is ON_OFF_STATE_2, while the DALI 1 toggle is named ON_OFF_STATE
			// without a channel suffix.
			c235.Name = "ON_OFF_STATE_2";
			c235.Appearance = Appearance.Button;
			c235.Text = "OFF";
			c235.TextAlign = ContentAlignment.MiddleCenter;
			c235.CheckedChanged += new System.EventHandler((a, b) => {
				if ((a as CheckBox).Checked)
					(a as CheckBox).Text = "ON";
				else
					(a as CheckBox).Text = "OFF";
				if (silentUpdate) return;
				Control.ControlCollection cc = getControls().Controls;

				// on / off state
				Reg tempReg = registers["DALI_COIL_REG_3"];
				// The same bit 0 rule as DALI 1 applies, but on DALI_COIL_REG_3. An unchecked
				// toggle sets the bit and a checked one clears it, with the other bits kept: 4
				// becomes 5 when unchecked.
				int outByte = Convert.ToInt32(tempReg.value.ToString());
				if (!(a as CheckBox).Checked)
					outByte = outByte | 0x01; // ON
				else
					outByte = outByte & ~0x01; // OFF

				tempReg.value = outByte;
				tempReg.status = RegisterStatus.Changed;
				registers["DALI_COIL_REG_3"] = tempReg;
			});
			tlp21.Controls.Add(c235, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Dimming State";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t236 = new BackColorChangingTextBox();
			t236.AutoSize = true;
			t236.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t236.Name = "DALI_2_BROADCAST_SETPOINT";
			t236.Text = "0";
			t236.Enter += textBoxEnter;
			t236.Leave += textBoxLeave;
			tlp21.Controls.Add(t236, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 2, layoutOffset++);

			// As on DALI 1, the table is placed in its group box at (10, 15) before the ballast
			// grid rows are added.
			lighting2GroupBox.Controls.Add(tlp21);
			tlp21.Location = new Point(10, 15);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballast Address";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Actual Level [0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Setpoint [0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 2, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Minimum [0-253]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 3, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Maximum [1-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 4, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Blink";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 5, layoutOffset);

			for (int i = 0; i < 16; i++) {
				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = i.ToString();
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp21.Controls.Add(tlbl, 0, layoutOffset + (1 + i));

				TextBox tbBallastStatus = new BackColorChangingTextBox();
				tbBallastStatus.AutoSize = true;
				tbBallastStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBallastStatus.Name = string.Format("DALI_2_BALLAST_{0}_STATUS", i);
				tbBallastStatus.Text = "0";
				tbBallastStatus.ReadOnly = true;
				tlp21.Controls.Add(tbBallastStatus, 1, layoutOffset + (1 + i));

				TextBox tbBallastSetpoint = new BackColorChangingTextBox();
				tbBallastSetpoint.AutoSize = true;
				tbBallastSetpoint.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBallastSetpoint.Name = string.Format("DALI_2_BALLAST_{0}_SETPOINT", i);
				tbBallastSetpoint.Text = "0";
				tbBallastSetpoint.Enter += textBoxEnter;
				tbBallastSetpoint.Leave += textBoxLeave;
				tlp21.Controls.Add(tbBallastSetpoint, 2, layoutOffset + (1 + i));

				TextBox tbBallastMinimum = new BackColorChangingTextBox();
				tbBallastMinimum.AutoSize = true;
				tbBallastMinimum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBallastMinimum.Name = string.Format("DALI_2_BALLAST_{0}_MINIMUM", i);
				tbBallastMinimum.Text = "0";
				tbBallastMinimum.Enter += textBoxEnter;
				tbBallastMinimum.Leave += textBoxLeave;
				tlp21.Controls.Add(tbBallastMinimum, 3, layoutOffset + (1 + i));

				TextBox tbBallastMaximum = new BackColorChangingTextBox();
				tbBallastMaximum.AutoSize = true;
				tbBallastMaximum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBallastMaximum.Name = string.Format("DALI_2_BALLAST_{0}_MAXIMUM", i);
				tbBallastMaximum.Text = "0";
				tbBallastMaximum.Enter += textBoxEnter;
				tbBallastMaximum.Leave += textBoxLeave;
				tlp21.Controls.Add(tbBallastMaximum, 4, layoutOffset + (1 + i));

				ComboBox cb1 = new ComboBox();
				cb1.AutoSize = true;
				cb1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				cb1.Name = string.Format("DALI_2_BALLAST_{0}_BLINK", i);
				cb1.Items.AddRange(new object[] { "OFF", "ON" });
				cb1.SelectedIndex = 0;
				cb1.Enter += new System.EventHandler((s, e) => {
					Reg blkReg = registers["DALI_2_BALLAST_BLINK"];
					blkReg.status = Module.RegisterStatus.Blocked;
					registers["DALI_2_BALLAST_BLINK"] = blkReg;
				});
				cb1.SelectedIndexChanged += new System.EventHandler((s, e) => {
					if (silentUpdate) return;
					// The address comes from the name for the same reason as on DALI 1: all these
					// handlers share the single loop variable i, which holds 16 after the loop.
					// Element 3 of DALI_2_BALLAST_12_BLINK is 12.
					i = Convert.ToInt32((s as ComboBox).Name.Split('_')[3]);
					Reg tempReg = registers["DALI_2_BALLAST_BLINK"];
					// Unlike the DALI 1 handler, this one converts the value directly with
					// Convert.ToInt32 instead of going through ToString. For a whole-number value
					// both give the same integer before bit i is set or cleared.
					int outValue = Convert.ToInt32(tempReg.value);

					if ((s as ComboBox).SelectedIndex != 0)
						outValue = outValue | (1 << i); // set
					else
						outValue = outValue & ~(1 << i); // unset

					tempReg.status = Module.RegisterStatus.Changed;
					tempReg.value = outValue;
					registers["DALI_2_BALLAST_BLINK"] = tempReg;
				});
				cb1.MouseWheel += new MouseEventHandler((s, e) => ((HandledMouseEventArgs)e).Handled = true);
				tlp21.Controls.Add(cb1, 5, layoutOffset + (1 + i));
			}

			// The cursor again moves from 16 to 33, past the header and the sixteen ballast rows.
			layoutOffset += 17;

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballasts Configurations";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Fade Rate";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t23a = new BackColorChangingTextBox();
			t23a.AutoSize = true;
			t23a.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t23a.Name = "DALI_2_FADE_RATE";
			t23a.Text = "0";
			t23a.Enter += textBoxEnter;
			t23a.Leave += textBoxLeave;
			tlp21.Controls.Add(t23a, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[1-15]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Fade Time";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t23b = new BackColorChangingTextBox();
			t23b.AutoSize = true;
			t23b.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t23b.Name = "DALI_2_FADE_TIME";
			t23b.Text = "0";
			t23b.Enter += textBoxEnter;
			t23b.Leave += textBoxLeave;
			tlp21.Controls.Add(t23b, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[0-15]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Power On Level";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t23c = new BackColorChangingTextBox();
			t23c.AutoSize = true;
			t23c.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t23c.Name = "DALI_2_POWER_ON_LEVEL";
			t23c.Text = "0";
			t23c.Enter += textBoxEnter;
			t23c.Leave += textBoxLeave;
			tlp21.Controls.Add(t23c, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "System Failure Level";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t23d = new BackColorChangingTextBox();
			t23d.AutoSize = true;
			t23d.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t23d.Name = "DALI_2_SYSTEM_FAILURE_LEVEL";
			t23d.Text = "0";
			t23d.Enter += textBoxEnter;
			t23d.Leave += textBoxLeave;
			tlp21.Controls.Add(t23d, 1, layoutOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Left;
			tlbl.Text = "[0-254]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 2, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Ballasts Reset";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			Button b23a = new Button();
			b23a.AutoSize = true;
			b23a.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b23a.Name = "DALI_2_BALLASTS_RESET";
			b23a.Text = "Ballasts Reset";
			b23a.Click += new System.EventHandler((s, e) => {
				// Ballasts Reset for DALI 2 sends 11 on DALI_COIL_REG_3.
				sendHighToDevice(true, @"DALI_COIL_REG_3", 11);
			});
			tlp21.Controls.Add(b23a, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Statistics";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset++);
			tlp21.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Received Frames";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t23e = new BackColorChangingTextBox();
			t23e.AutoSize = true;
			t23e.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t23e.Name = "DALI_2_RECEIVED_FRAMES";
			t23e.Text = "0";
			t23e.ReadOnly = true;
			tlp21.Controls.Add(t23e, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Error Frames";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t23f = new BackColorChangingTextBox();
			t23f.AutoSize = true;
			t23f.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t23f.Name = "DALI_2_ERORR_FRAMES";
			t23f.Text = "0";
			t23f.ReadOnly = true;
			tlp21.Controls.Add(t23f, 1, layoutOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Transmitted Frames";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp21.Controls.Add(tlbl, 0, layoutOffset);

			TextBox t23g = new BackColorChangingTextBox();
			t23g.AutoSize = true;
			t23g.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t23g.Name = "DALI_2_TRANSMITTED_FRAMES";
			t23g.Text = "0";
			t23g.ReadOnly = true;
			tlp21.Controls.Add(t23g, 1, layoutOffset++);

			tlp2d.Controls.Add(lighting2GroupBox);
			tlp2d.SetColumnSpan(lighting2GroupBox, 2);

			tlp2.Controls.Add(tlp2d, 0, 2);

			tp2.Controls.Add(tlp2);

			#endregion

			// -------------
			// MOTOR is not a part of the 2D1C unit
			if (is2D1B) {
				#region small motor
				// The Blind tab is created only in this branch. Without it, baseOffset stays at 6
				// and the Sensors tab takes index 2.
				TabPage tp31 = new FocusableTabPage();
				tp31.Name = "tpMOTOR";
				tp31.Text = "Blind";
				tc.TabPages.Add(tp31);

				TableLayoutPanel tlp31 = new FocusableTableLayoutPanel();
				tlp31.Name = "tlpMOTOR";
				tlp31.AutoSize = true;
				tlp31.ColumnCount = 3;
				for (int i = 0; i < tlp31.ColumnCount; i++) {
					tlp31.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
				}
				tlp31.Padding = new Padding(10);
				tlp31.Location = new Point(0, 0);
				tlp31.RowCount = 20;
				for (int i = 0; i < tlp31.RowCount; i++) {
					tlp31.RowStyles.Add(new RowStyle(SizeType.AutoSize));
				}

				// blind configuration
				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Blind Configuration";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				// With baseOffset carried over, the Blind table starts at row 6. Traced: heading
				// 6, Blind State 7, Slats State 8, spacer 9, up time 10, down time 11, opening
				// time 12, steps 13, spacer 14, off delay 15, spacer 16, Slats Blocking Local 17,
				// control mode 18. The cursor is left at 19.
				tlp31.Controls.Add(tlbl, 0, baseOffset++);
				tlp31.SetColumnSpan(tlbl, 2);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Blind State [%]";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp31.Controls.Add(tlbl, 0, baseOffset);

				TextBox t31 = new BackColorChangingTextBox();
				t31.AutoSize = true;
				t31.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				t31.Name = "BLIND_STATE";
				t31.Text = "1";
				// Wrapping textBoxEnter in new System.EventHandler attaches the same handler as
				// the plain method-group form used on the lighting pages.
				t31.Enter += new System.EventHandler(textBoxEnter);
				t31.Leave += new System.EventHandler(textBoxLeave);
				tlp31.Controls.Add(t31, 1, baseOffset++);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Slats State [%]";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp31.Controls.Add(tlbl, 0, baseOffset);

				TextBox t32 = new BackColorChangingTextBox();
				t32.AutoSize = true;
				t32.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				t32.Name = "SLATS_STATE";
				t32.Text = "1";
				t32.Enter += new System.EventHandler(textBoxEnter);
				t32.Leave += new System.EventHandler(textBoxLeave);
				tlp31.Controls.Add(t32, 1, baseOffset++);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlp31.Controls.Add(tlbl, 0, baseOffset++);
				tlp31.SetColumnSpan(tlbl, 2);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Blind Up Time [ms]";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp31.Controls.Add(tlbl, 0, baseOffset);

				TextBox tbBlindUpTime = new BackColorChangingTextBox();
				tbBlindUpTime.AutoSize = true;
				tbBlindUpTime.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBlindUpTime.Name = "BLIND_UP_TIME";
				tbBlindUpTime.Text = "1";
				tbBlindUpTime.Enter += new System.EventHandler(textBoxEnter);
				tbBlindUpTime.Leave += new System.EventHandler(textBoxLeave);
				tlp31.Controls.Add(tbBlindUpTime, 1, baseOffset++);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Blind Down Time [ms]";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp31.Controls.Add(tlbl, 0, baseOffset);

				TextBox tbBlindDownTime = new BackColorChangingTextBox();
				tbBlindDownTime.AutoSize = true;
				tbBlindDownTime.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbBlindDownTime.Name = "BLIND_DOWN_TIME";
				tbBlindDownTime.Text = "1";
				tbBlindDownTime.Enter += new System.EventHandler(textBoxEnter);
				tbBlindDownTime.Leave += new System.EventHandler(textBoxLeave);
				tlp31.Controls.Add(tbBlindDownTime, 1, baseOffset++);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Slats Opening Time [ms]";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp31.Controls.Add(tlbl, 0, baseOffset);

				TextBox t35 = new BackColorChangingTextBox();
				t35.AutoSize = true;
				t35.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				t35.Name = "SLATS_OPENING_TIME";
				t35.Text = "1";
				t35.Enter += new System.EventHandler(textBoxEnter);
				t35.Leave += new System.EventHandler(textBoxLeave);
				tlp31.Controls.Add(t35, 1, baseOffset++);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Slats Number Of Steps";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp31.Controls.Add(tlbl, 0, baseOffset);

				TextBox t36 = new BackColorChangingTextBox();
				t36.AutoSize = true;
				t36.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				t36.Name = "SLATS_NUMBER_OF_STEPS";
				t36.Text = "1";
				t36.Enter += new System.EventHandler(textBoxEnter);
				t36.Leave += new System.EventHandler(textBoxLeave);
				tlp31.Controls.Add(t36, 1, baseOffset++);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlp31.Controls.Add(tlbl, 0, baseOffset++);
				tlp31.SetColumnSpan(tlbl, 2);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Blind Off Delay [%]";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp31.Controls.Add(tlbl, 0, baseOffset);

				TextBox t37 = new BackColorChangingTextBox();
				t37.AutoSize = true;
				t37.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				t37.Name = "BLIND_OFF_DELAY";
				t37.Text = "1";
				t37.Enter += new System.EventHandler(textBoxEnter);
				t37.Leave += new System.EventHandler(textBoxLeave);
				tlp31.Controls.Add(t37, 1, baseOffset++);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlp31.Controls.Add(tlbl, 0, baseOffset++);
				tlp31.SetColumnSpan(tlbl, 2);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Slats Blocking Local";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp31.Controls.Add(tlbl, 0, baseOffset);

				CheckBox c3a = new CheckBox();
				c3a.AutoSize = true;
				c3a.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				c3a.Name = "SLATS_BLOCKING_LOCAL";
				c3a.Appearance = Appearance.Button;
				c3a.Text = "OFF";
				c3a.TextAlign = ContentAlignment.MiddleCenter;
				c3a.CheckedChanged += new System.EventHandler((a, b) => {
					if ((a as CheckBox).Checked)
						(a as CheckBox).Text = "ON";
					else
						(a as CheckBox).Text = "OFF";
					if (silentUpdate) return;
					Control.ControlCollection cc = getControls().Controls;

					// SLATS_BLOCKING_LOCAL receives the whole value 1 when checked and 0 when
					// unchecked, replacing any previous value, instead of the single-bit updates
					// used by the lighting toggles.
					Reg tempReg = registers["SLATS_BLOCKING_LOCAL"];
					tempReg.value = (a as CheckBox).Checked ? 1 : 0;
					tempReg.status = RegisterStatus.Changed;
					registers["SLATS_BLOCKING_LOCAL"] = tempReg;
				});
				tlp31.Controls.Add(c3a, 1, baseOffset++);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Blind Control Mode";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp31.Controls.Add(tlbl, 0, baseOffset);

				TextBox t3f = new BackColorChangingTextBox();
				t3f.AutoSize = true;
				t3f.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				t3f.Name = "BLIND_CONTROL_MODE";
				// The blind control mode box is read-only and starts with the text Blind.
				t3f.Text = "Blind";
				t3f.ReadOnly = true;
				tlp31.Controls.Add(t3f, 1, baseOffset++);

				tp31.Controls.Add(tlp31);
				#endregion
			}

			// -------------
			// 033
			#region small SI

			// TP33 - tab page for sensor inputs
			TabPage tp33 = new FocusableTabPage();
			tp33.Name = "tpSI";
			tp33.Text = "Sensors";
			tc.TabPages.Add(tp33);

			TableLayoutPanel tlp33 = new FocusableTableLayoutPanel();
			tlp33.Name = "tlpSI";
			tlp33.AutoSize = true;
			// Ten columns are declared, but only columns 0 to 6 receive controls: name, state LED,
			// blocking toggle, PIR type, control mode, off delay and PIR status LED.
			tlp33.ColumnCount = 10;
			for (int i = 0; i < tlp33.ColumnCount; i++) {
				tlp33.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp33.Padding = new Padding(10);
			tlp33.Location = new Point(0, 0);
			tlp33.RowCount = 20;
			for (int i = 0; i < tlp33.RowCount; i++) {
				tlp33.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Input Name";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// The header labels sit on row baseOffset, which is 19 with the Blind tab and 6
			// without it, and sensor i goes on row baseOffset + i + 1. The cursor is not advanced
			// in this section.
			tlp33.Controls.Add(tlbl, 0, baseOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Input\nState";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp33.Controls.Add(tlbl, 1, baseOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Input Blocking";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp33.Controls.Add(tlbl, 2, baseOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "PIR Type";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp33.Controls.Add(tlbl, 3, baseOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Control Mode";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp33.Controls.Add(tlbl, 4, baseOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "PIR Off Delay [s]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp33.Controls.Add(tlbl, 5, baseOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "PIR Status";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp33.Controls.Add(tlbl, 6, baseOffset);

			for (int i = 0; i < noOfSI; i++) {
				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				// Displayed labels count from 1 (S1, S2, ...) while every control name uses the
				// 0-based loop index. Row S1 therefore holds SI0_FLAG, SI0_INPUT_BLOCKING,
				// SI0_PIR_TYPE, SI0_CONTROL_MODE, PIR0_OFF_DELAY and PIR0_STATUS.
				tlbl.Text = string.Format("S{0}", i + 1);
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp33.Controls.Add(tlbl, 0, baseOffset + i + 1);

				SFAR.LED.LED l33 = new SFAR.LED.LED();
				l33.Name = string.Format("SI{0}_FLAG", i);
				l33.ColorOn = Color.LimeGreen;
				l33.Anchor = AnchorStyles.None;
				tlp33.Controls.Add(l33, 1, baseOffset + i + 1);

				CheckBox c33 = new CheckBox();
				c33.AutoSize = true;
				c33.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				c33.Name = string.Format("SI{0}_INPUT_BLOCKING", i);
				c33.Appearance = Appearance.Button;
				c33.Text = "OFF";
				c33.TextAlign = ContentAlignment.MiddleCenter;
				c33.CheckedChanged += new System.EventHandler((a, b) => {
					if ((a as CheckBox).Checked)
						(a as CheckBox).Text = "ON";
					else
						(a as CheckBox).Text = "OFF";
					if (silentUpdate) return;
					Control.ControlCollection cc = getControls().Controls;
					// Substring(2, 1) takes the single character after SI. One is added here and
					// subtracted again when the key is built, so SI3_INPUT_BLOCKING gives 3, no
					// becomes 4, and the key is SI3_INPUT_BLOCKING again, the toggle's own name.
					int no = Convert.ToInt32((a as CheckBox).Name.Substring(2, 1)) + 1;

					Module.Reg tempReg = registers[string.Format("SI{0}_INPUT_BLOCKING", no - 1)];
					int outByte = Convert.ToInt32(tempReg.value);

					// Blocking is bit 3 (0x08) of the sensor's own register. Checked sets it and
					// unchecked clears it, keeping the other bits, so a value of 0x01 becomes 0x09
					// when checked and returns to 0x01 when unchecked.
					if ((a as CheckBox).Checked)
						outByte = outByte | (0x08);//ON;
					else
						outByte = outByte & ~(0x08);//OFF;

					tempReg.value = outByte;
					tempReg.status = RegisterStatus.Changed;
					registers[string.Format("SI{0}_INPUT_BLOCKING", no - 1)] = tempReg;
				});
				tlp33.Controls.Add(c33, 2, baseOffset + i + 1);

				ComboBox cb1 = new ComboBox();
				cb1.Name = string.Format("SI{0}_PIR_TYPE", i);
				cb1.Items.AddRange(new object[] { "  NO  ", "  NC  " });
				cb1.SelectedIndex = 0;
				// The combo width is the system vertical scroll bar width added to the result of
				// DropDownWidth for this combo box.
				cb1.Width = SystemInformation.VerticalScrollBarWidth + DropDownWidth(cb1);
				cb1.Enter += new System.EventHandler((s, e) => {
					// The register key is the combo box name itself, so each SIn_PIR_TYPE entry
					// must exist in registers.
					Reg blkReg = registers[(s as ComboBox).Name];
					blkReg.status = Module.RegisterStatus.Blocked;
					registers[(s as ComboBox).Name] = blkReg;
				});
				cb1.SelectedIndexChanged += new System.EventHandler((s, e) => {
					if (silentUpdate) return;
					Reg tempReg = registers[(s as ComboBox).Name];

					tempReg.status = Module.RegisterStatus.Changed;
					// The stored value is the selected index plus 5: NO, index 0, stores 5, and
					// NC, index 1, stores 6. The result is cast to ushort before it is stored.
					ushort value = (ushort)((s as ComboBox).SelectedIndex + 5);

					tempReg.value = value;
					registers[(s as ComboBox).Name] = tempReg;
				});
				tlp33.Controls.Add(cb1, 3, baseOffset + i + 1);

				TextBox tbControlMode = new BackColorChangingTextBox();
				tbControlMode.AutoSize = true;
				tbControlMode.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbControlMode.Name = string.Format("SI{0}_CONTROL_MODE", i);
				tbControlMode.Text = "1";
				tbControlMode.ReadOnly = true;
				// Control mode is read-only and starts as 1. PIR off delay is editable through the
				// shared focus handlers and starts as Unknown.
				tlp33.Controls.Add(tbControlMode, 4, baseOffset + i + 1);

				TextBox tbPirOffDelay = new BackColorChangingTextBox();
				tbPirOffDelay.AutoSize = true;
				tbPirOffDelay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tbPirOffDelay.Name = string.Format("PIR{0}_OFF_DELAY", i);
				tbPirOffDelay.Text = "Unknown";
				tbPirOffDelay.Enter += new System.EventHandler(textBoxEnter);
				tbPirOffDelay.Leave += new System.EventHandler(textBoxLeave);
				tlp33.Controls.Add(tbPirOffDelay, 5, baseOffset + i + 1);

				SFAR.LED.LED l35 = new SFAR.LED.LED();
				l35.Name = string.Format("PIR{0}_STATUS", i);
				l35.ColorOn = Color.LimeGreen;
				l35.Anchor = AnchorStyles.None;
				tlp33.Controls.Add(l35, 6, baseOffset + i + 1);

			}

			tp33.Controls.Add(tlp33);
			#endregion

			// -------------
			// 421
			#region small DI

			// TP421 - tab page for Digital inputs
			TabPage tp421 = new FocusableTabPage();
			tp421.Name = "tpDI";
			tp421.Text = "Switches";
			tc.TabPages.Add(tp421);

			TableLayoutPanel tlp421 = new FocusableTableLayoutPanel();
			tlp421.Name = "tlpDI";
			tlp421.AutoSize = true;
			tlp421.ColumnCount = 6;
			for (int i = 0; i < tlp421.ColumnCount; i++) {
				tlp421.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp421.Padding = new Padding(10);
			tlp421.Location = new Point(0, 0);
			tlp421.RowCount = 20;
			for (int i = 0; i < tlp421.RowCount; i++) {
				tlp421.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = string.Empty;
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// The table uses fixed rows instead of a cursor: headers on row 0, an empty spacer on
			// row 1, and input DIn on row n + 1, so DI1 is row 2.
			tlp421.Controls.Add(tlbl, 0, 0);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Input State";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp421.Controls.Add(tlbl, 1, 0);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Input Blocking";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp421.Controls.Add(tlbl, 2, 0);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Command";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp421.Controls.Add(tlbl, 3, 0);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Control Mode";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp421.Controls.Add(tlbl, 4, 0);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Dimming";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp421.Controls.Add(tlbl, 5, 0);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlp421.Controls.Add(tlbl, 0, 1);
			tlp421.SetColumnSpan(tlbl, 2);

			// The loop counter is a byte running from 1 to noOfDI. Names and labels here are
			// therefore 1-based, DI1 upward, unlike the 0-based sensor names.
			for (byte di401Number = 1; di401Number <= noOfDI; di401Number++) {
				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = string.Format("DI{0}", di401Number);
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp421.Controls.Add(tlbl, 0, di401Number + 1);

				SFAR.LED.LED l42 = new SFAR.LED.LED();
				l42.Name = string.Format("DI{0}_STATE", di401Number);
				l42.ColorOn = Color.LimeGreen;
				l42.Anchor = AnchorStyles.None;
				tlp421.Controls.Add(l42, 1, di401Number + 1);

				CheckBox c42 = new CheckBox();
				c42.AutoSize = true;
				c42.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				c42.Name = string.Format("DI{0}_INPUT_BLOCKING", di401Number);
				c42.Appearance = Appearance.Button;
				c42.Text = "OFF";
				c42.TextAlign = ContentAlignment.MiddleCenter;
				c42.CheckedChanged += new System.EventHandler((a, b) => {
					if ((a as CheckBox).Checked)
						(a as CheckBox).Text = "ON";
					else
						(a as CheckBox).Text = "OFF";
					if (silentUpdate) return;
					Control.ControlCollection cc = getControls().Controls;
					// The blocking register is rebuilt from scratch on each change, from every DI
					// blocking toggle found by name, rather than edited in place. DIn sets bit n -
					// 1, so with DI1 and DI3 checked the value is 5, binary 101.
					ushort outByte = 0x00;

					byte cycleRange1;
					// With is2D1B all noOfDI toggles are read; otherwise only DI1 and DI2 are.
					// Each lookup takes element 0 of the Find result, so every DIn_INPUT_BLOCKING
					// control in that range must exist when the handler runs.
					if (is2D1B) {
						cycleRange1 = (byte)noOfDI;
					} else {
						cycleRange1 = 2;
					}

					for (byte i = 1; i <= cycleRange1; i++) {
						if ((cc.Find(string.Format("DI{0}_INPUT_BLOCKING", i), true)[0] as CheckBox).Checked)
							outByte = (ushort)(outByte | (1 << (i - 1))); // ON
					}

					Module.Reg tempReg = registers["DIGITAL_INPUT_BLOCKING"];
					tempReg.value = outByte;
					tempReg.status = RegisterStatus.Changed;
					registers["DIGITAL_INPUT_BLOCKING"] = tempReg;
				});
				tlp421.Controls.Add(c42, 2, di401Number + 1);

				// b43 is declared inside the loop, so each handler below captures its own button
				// and reads that button's name to get its input number.
				LongClickButton b43 = new LongClickButton();
				b43.AutoSize = true;
				b43.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				b43.Name = string.Format("DI{0}_COMMAND", di401Number);
				b43.Text = "OFF";
				b43.TextAlign = ContentAlignment.MiddleCenter;
				b43.loopTimer.Elapsed += new System.Timers.ElapsedEventHandler((a, b) => {
					if (silentUpdate) return;
					Control.ControlCollection cc = getControls().Controls;

					// The loop-timer handler reads DIGITAL_INPUT_COMMAND and ORs in bit diNo - 1
					// when the control found as DIn_COMMAND, taken as a CheckBox, is checked. It
					// never clears bits; the MouseUp handler below clears this input's bit.
					Reg tempReg = registers["DIGITAL_INPUT_COMMAND"];
					ushort outByte = Convert.ToUInt16(tempReg.value);

					// Substring(2, 1) yields the single digit after DI, so DI2_COMMAND gives 2,
					// which selects bit 1, value 2.
					string no = (b43.Name).Substring(2, 1);
					byte diNo = Convert.ToByte(no);
					if ((cc.Find(string.Format("DI{0}_COMMAND", diNo), true)[0] as CheckBox).Checked)
						outByte = (ushort)(outByte | (1 << (diNo - 1))); // ON

					tempReg.value = outByte;
					tempReg.status = RegisterStatus.Changed;
					registers["DIGITAL_INPUT_COMMAND"] = tempReg;
				});
				b43.MouseUp += new System.Windows.Forms.MouseEventHandler((a, b) => {
					if (silentUpdate) return;
					Control.ControlCollection cc = getControls().Controls;

					Reg tempReg = registers["DIGITAL_INPUT_COMMAND"];
					ushort outByte = Convert.ToUInt16(tempReg.value);

					string no = (b43.Name).Substring(2, 1);
					byte diNo = Convert.ToByte(no);
					// Releasing the mouse clears only this input's bit and keeps the rest. For DI2
					// with a value of 7, 7 AND NOT 2 gives 5.
					outByte = (ushort)(outByte & ~(1 << (diNo - 1)));

					tempReg.value = outByte;
					tempReg.status = RegisterStatus.Changed;
					registers["DIGITAL_INPUT_COMMAND"] = tempReg;
				});
				tlp421.Controls.Add(b43, 3, di401Number + 1);

				// Only DI1 and DI2 get a control mode box and a dimming toggle. For higher inputs,
				// columns 4 and 5 of their rows stay empty.
				if (di401Number <= 2) {
					TextBox t44 = new BackColorChangingTextBox();
					t44.AutoSize = true;
					t44.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					t44.Name = string.Format("DI{0}_CONTROL_MODE", di401Number);
					t44.Text = "1";
					t44.ReadOnly = true;
					tlp421.Controls.Add(t44, 4, di401Number + 1);

					CheckBox c45 = new CheckBox();
					c45.AutoSize = true;
					c45.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					c45.Name = string.Format("DI{0}_DIMMING", di401Number);
					c45.Appearance = Appearance.Button;
					c45.Text = "OFF";
					c45.TextAlign = ContentAlignment.MiddleCenter;
					c45.CheckedChanged += new System.EventHandler((a, b) => {
						if ((a as CheckBox).Checked)
							(a as CheckBox).Text = "ON";
						else
							(a as CheckBox).Text = "OFF";
						if (silentUpdate) return;
						Control.ControlCollection cc = getControls().Controls;
						// The digit after DI selects that input's own DIn_DIMMING register.
						int no = Convert.ToInt32((a as CheckBox).Name.Substring(2, 1));

						Module.Reg tempReg = registers[string.Format("DI{0}_DIMMING", no)];
						int outByte = Convert.ToInt32(tempReg.value);

						// Dimming uses bit 4 (0x10) of that register, keeping all other bits.
						// Checked clears the bit and unchecked sets it, so 0x13 becomes 0x03 when
						// checked and 0x13 again when unchecked.
						if ((a as CheckBox).Checked)
							outByte = outByte & ~(0x10);//OFF;
						else
							outByte = outByte | (0x10);//ON;

						tempReg.value = outByte;
						tempReg.status = RegisterStatus.Changed;
						registers[string.Format("DI{0}_DIMMING", no)] = tempReg;
					});
					tlp421.Controls.Add(c45, 5, di401Number + 1);
				}
			}

			tp421.Controls.Add(tlp421);
			#endregion

			// -------------
			// 411
			#region small DO
			// TP411 - tab page for Digital outputs
			TabPage tp411 = new FocusableTabPage();
			tp411.Name = "tpDO";
			tp411.Text = "Digital Outputs";
			tc.TabPages.Add(tp411);

			TableLayoutPanel tlp411 = new FocusableTableLayoutPanel();
			tlp411.Name = "tlpDO";
			tlp411.AutoSize = true;
			tlp411.ColumnCount = 3;
			for (int i = 0; i < tlp411.ColumnCount; i++) {
				tlp411.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlp411.Padding = new Padding(10);
			tlp411.Location = new Point(0, 0);
			tlp411.RowCount = 20;
			for (int i = 0; i < tlp411.RowCount; i++) {
				tlp411.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Output Name";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp411.Controls.Add(tlbl, 0, 0);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Output State";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp411.Controls.Add(tlbl, 1, 0);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Light 1";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// Name labels Light 1 and Light 2 fill rows 1 and 2. Blind Up and Blind Down take rows
			// 3 and 4 only when is2D1B.
			tlp411.Controls.Add(tlbl, 0, 1);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Light 2";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlp411.Controls.Add(tlbl, 0, 2);

			if (is2D1B) {
				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Blind Up";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp411.Controls.Add(tlbl, 0, 3);

				tlbl = new Label();
				tlbl.AutoSize = true;
				tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				tlbl.Text = "Blind Down";
				tlbl.TextAlign = ContentAlignment.MiddleCenter;
				tlp411.Controls.Add(tlbl, 0, 4);
			}

			// One state LED per output goes on rows 1 to noOfDO in column 1, named DO1_STATE
			// upward, next to the name labels in column 0.
			for (int i = 1; i <= noOfDO; i++) {
				SFAR.LED.LED l411 = new SFAR.LED.LED();
				l411.Name = string.Format("DO{0}_STATE", i);
				l411.ColorOn = Color.LimeGreen;
				l411.Anchor = AnchorStyles.None;
				tlp411.Controls.Add(l411, 1, i);
			}

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Watchdog time [s]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// The watchdog row is 2 + noOfDO, one row past the last LED, so row noOfDO + 1 stays
			// empty. With four outputs the LEDs fill rows 1 to 4 and the watchdog sits on row 6.
			tlp411.Controls.Add(tlbl, 0, 2 + noOfDO);

			TextBox t411 = new BackColorChangingTextBox();
			t411.AutoSize = true;
			t411.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			t411.Name = "WATCHDOG";
			// The watchdog box starts at 10000 and is edited through the shared focus handlers.
			t411.Text = "10000";
			t411.Enter += new System.EventHandler(textBoxEnter);
			t411.Leave += new System.EventHandler(textBoxLeave);
			tlp411.Controls.Add(t411, 1, 2 + noOfDO);

			tp411.Controls.Add(tlp411);
			#endregion

			// -------------
			#region RS485 Configuration

			// TDd1 - tab page for communications
			TabPage tpd1 = new FocusableTabPage();
			tpd1.Name = "tpCOMM";
			tpd1.Text = "RS485 Configuration";
			tc.TabPages.Add(tpd1);

			TableLayoutPanel tlpd1 = new FocusableTableLayoutPanel();
			tlpd1.Name = "tlpCOMM";
			tlpd1.AutoSize = true;
			tlpd1.ColumnCount = 3;
			for (int i = 0; i < tlpd1.ColumnCount; i++) {
				tlpd1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tlpd1.Padding = new Padding(10);
			tlpd1.Location = new Point(0, 0);
			tlpd1.RowCount = 20;
			for (int i = 0; i < tlpd1.RowCount; i++) {
				tlpd1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			// The cursor is reset so that the communication table starts at row 0, independent of
			// how far the earlier tables advanced it.
			baseOffset = 0;

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Communication Configuration";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset++);
			tlpd1.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Actual baud rate";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td11 = new BackColorChangingTextBox();
			td11.AutoSize = true;
			td11.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td11.Name = "actualBaudrate";
			td11.Text = "0 baud";
			td11.ReadOnly = true;
			tlpd1.Controls.Add(td11, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "User baud rate";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td12 = new BackColorChangingTextBox();
			td12.AutoSize = true;
			td12.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td12.Name = "baudrate";
			td12.Text = "0";
			// The label beside the field shows the entered number times ten, so 960 displays 9600
			// baud. Text that is not an unsigned number, or a failed label lookup, throws inside
			// the try and leaves the label as it was.
			td12.TextChanged += new System.EventHandler((s, e) => {
				try {
					(getControls().Controls.Find("baudrateLbl", true)[0] as Label).Text = string.Format("{0} baud", Convert.ToUInt32((s as TextBox).Text) * 10);
				} catch { }
			});
			td12.Enter += new System.EventHandler((s, e) => {
				// Entering the field marks BOUD_RATE Blocked and saves the current text in the
				// shared oldValue field, which the Leave handler compares against.
				Reg tempReg = registers["BOUD_RATE"];
				tempReg.status = Module.RegisterStatus.Blocked;
				registers["BOUD_RATE"] = tempReg;

				oldValue = (s as TextBox).Text;
			});
			td12.Leave += new System.EventHandler((s, e) => {
				if (silentUpdate) return;
				TextBox tx = s as TextBox;
				Reg tempReg = registers["BOUD_RATE"];
				// Leaving with the text unchanged sets the register to Unblocked. Changed text
				// sets it to Changed, and text that does not parse as a long is first replaced by
				// 0. The text itself, not a number, is stored as the value. The field, the Reload
				// Settings button and the info label then turn red to call for a reload.
				if (!tx.Text.Equals(oldValue)) {
					tempReg.status = Module.RegisterStatus.Changed;
					long temp = 0;
					if (!(long.TryParse(tx.Text, out temp))) {
						tx.Text = "0";
					}
					tempReg.value = tx.Text;
					registers["BOUD_RATE"] = tempReg;
					tx.ForeColor = Color.Red;
					Control.ControlCollection cc = getControls().Controls;
					(cc.Find("reloadSettings", true)[0] as Button).ForeColor = Color.Red;
					(cc.Find("reloadSettings", true)[0] as Button).Text = "! Reload Settings !";
					(getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = @"It is necessary to perform reload settings action AFTER writing information to the module in order to save changed settings.";
				} else {
					tempReg.status = Module.RegisterStatus.Unblocked;
					registers["BOUD_RATE"] = tempReg;
				}
			});
			tlpd1.Controls.Add(td12, 1, baseOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Name = "baudrateLbl";
			tlbl.Text = "0 baud";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			// baudrateLbl sits in column 2 of the user baud rate row. Its name is the key the
			// TextChanged handler above uses to find it.
			tlpd1.Controls.Add(tlbl, 2, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Stop bits";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td13 = new BackColorChangingTextBox();
			td13.AutoSize = true;
			td13.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td13.Name = "stopbits";
			td13.Text = "1";
			td13.ReadOnly = true;
			// Stop bits, data bits and parity are fixed read-only texts: 1, 8 and None.
			tlpd1.Controls.Add(td13, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Data bits";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td14 = new BackColorChangingTextBox();
			td14.AutoSize = true;
			td14.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td14.ReadOnly = true;
			td14.Name = "databits";
			td14.Text = "8";
			tlpd1.Controls.Add(td14, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Parity bits";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td15 = new BackColorChangingTextBox();
			td15.AutoSize = true;
			td15.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td15.ReadOnly = true;
			td15.Name = "parity";
			td15.Text = "None";
			tlpd1.Controls.Add(td15, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Response delay [ms]";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td16 = new BackColorChangingTextBox();
			td16.AutoSize = true;
			td16.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td16.Name = "response";
			td16.Text = "0";
			td16.Enter += new System.EventHandler((s, e) => {
				Reg tempReg = registers["REPLY_DELAY"];
				tempReg.status = Module.RegisterStatus.Blocked;
				registers["REPLY_DELAY"] = tempReg;
			});
			td16.Leave += new System.EventHandler((s, e) => {
				// Leaving the field always marks REPLY_DELAY Changed, even when the text is
				// unchanged, and stores a ushort. Text that is not numeric or lies outside 0 to
				// 65535 makes TryParse fail and is stored as 0.
				Reg tempReg = registers["REPLY_DELAY"];
				tempReg.status = Module.RegisterStatus.Changed;
				ushort time = 0;
				ushort.TryParse((s as TextBox).Text, out time);
				tempReg.value = time;
				registers["REPLY_DELAY"] = tempReg;
			});
			tlpd1.Controls.Add(td16, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlpd1.Controls.Add(tlbl, 0, baseOffset++);
			tlpd1.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Device Configuration";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset++);
			tlpd1.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Modbus Address";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td17 = new BackColorChangingTextBox();
			td17.AutoSize = true;
			td17.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td17.Name = "MODBUS_ADDRESS";
			td17.Text = "0";
			td17.ReadOnly = true;
			// The Modbus address is read-only. Protocol type and the message counters use plain
			// TextBox rather than BackColorChangingTextBox.
			tlpd1.Controls.Add(td17, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Protocol Type";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td18 = new TextBox();
			td18.AutoSize = true;
			td18.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td18.Name = "ProtocolType";
			td18.Text = "Unknown";
			td18.ReadOnly = true;
			tlpd1.Controls.Add(td18, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlpd1.Controls.Add(tlbl, 0, baseOffset++);
			tlpd1.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Statistics";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset++);
			tlpd1.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Received Messages";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td19 = new TextBox();
			td19.AutoSize = true;
			td19.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td19.Name = "RECEIVED_MESSAGES";
			td19.Text = "0";
			td19.ReadOnly = true;
			tlpd1.Controls.Add(td19, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Error Messages";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td20 = new TextBox();
			td20.AutoSize = true;
			td20.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td20.Name = "ERROR_MESSAGES";
			td20.Text = "0";
			td20.ReadOnly = true;
			tlpd1.Controls.Add(td20, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Sent Messages";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td21 = new TextBox();
			td21.AutoSize = true;
			td21.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td21.Name = "SENT_MESSAGES";
			td21.Text = "0";
			td21.ReadOnly = true;
			tlpd1.Controls.Add(td21, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlpd1.Controls.Add(tlbl, 0, baseOffset++);
			tlpd1.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Info";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset++);
			tlpd1.SetColumnSpan(tlbl, 2);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Uptime";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			TextBox td22 = new TextBox();
			td22.AutoSize = true;
			td22.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			td22.Name = "LIVE_TIME";
			td22.Text = "0";
			td22.ReadOnly = true;
			tlpd1.Controls.Add(td22, 1, baseOffset++);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "Firmware Version";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 0, baseOffset);

			tlbl = new Label();
			tlbl.AutoSize = true;
			tlbl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tlbl.Text = "?.?";
			// Firmware version is shown in a Label named FIRMWARE_VERSION, not a text box, and
			// reads ?.? until its text is replaced.
			tlbl.Name = "FIRMWARE_VERSION";
			tlbl.TextAlign = ContentAlignment.MiddleCenter;
			tlpd1.Controls.Add(tlbl, 1, baseOffset++);

			Button b = new Button();
			b.AutoSize = true;
			b.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			b.Name = "reloadSettings";
			b.Text = "Reload Settings";
			b.Click += new System.EventHandler((s, e) => {
				// With online mode off, the user is asked to allow a forced write first. After Yes
				// with an idle worker, the write runs and the reload follows; with a busy worker,
				// or after No, a message is shown and the handler returns without reloading. With
				// online mode on, reloadModule runs straight away.
				if (!onlineSwitch.Checked) {
					if (MessageBox.Show("Online mode is not turned on - it is needed to force write data to the device before performing reload action. Do you want to write data to the device and then reload settings?", "Online Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
						if (!readWriteWorker.IsBusy) {
							// The worker is started with argument 1. Messages keep being
							// processed until the worker has finished, and only then does the
							// reload follow.
							readWriteWorker.RunWorkerAsync(1);
							while (readWriteWorker.IsBusy) {
								Application.DoEvents();
							}
						} else {
							MessageBox.Show("Another read/write operation in progress. Please try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
					} else {
						MessageBox.Show("Reload module action aborted.", "Abort", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
				}
				// After reloadModule, the red marks set by the baud-rate Leave handler are
				// cleared. Only text boxes and combo boxes that are direct children of tlpd1 are
				// reset to black, and the button text and the info label return to their normal
				// state.
				reloadModule();
				foreach (Control c in tlpd1.Controls) {
					if (c is TextBox) {
						(c as TextBox).ForeColor = Color.Black;
					}
					if (c is ComboBox) {
						(c as ComboBox).ForeColor = Color.Black;
					}
				}
				(s as Button).Text = "Reload Settings";
				(s as Button).ForeColor = Color.Black;
				(getControls().Controls.Find("reloadSettingsInfoLabel", true)[0] as Label).Text = string.Empty;
			});
			tlpd1.Controls.Add(b, 1, baseOffset);

			// A separate variable holds the info label so that it is not the shared tlbl. It
			// starts empty in red text and shows the reload notice once the baud rate has changed.
			Label tlbll = new Label();
			tlbll.AutoSize = true;
			tlbll.Anchor = AnchorStyles.Left;
			tlbll.Name = "reloadSettingsInfoLabel";
			tlbll.Text = string.Empty;
			tlbll.ForeColor = Color.Red;
			tlpd1.Controls.Add(tlbll, 2, baseOffset++);

			tpd1.Controls.Add(tlpd1);
			#endregion

			// The finished tab control is handed to addControl only after every page is fully
			// built.
			addControl(tc);
		}
	}
}
