/*
 * Validates edits made in the ModuleLP register text boxes and writes accepted values back into
 * the registers dictionary. Entering a box saves its text and register status in oldValue and
 * statusBeforeEdit and marks the register Blocked. Leaving it either restores that saved text and
 * status or stores the new value with status Changed, so enter must run before leave. Number boxes
 * are range-checked by register size. Name boxes take up to four characters, which are stored with
 * the bytes of each pair swapped; revertStringFromRegister swaps them back.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Drawing;

namespace MixConfigurator.Modules
{
	public partial class ModuleLP : Module
	{
		#region Private members
		/// <summary>
		/// Status captured on enter; the leave handlers restore it when input is rejected.
		/// </summary>
		private RegisterStatus statusBeforeEdit;
		private void textBoxEnter(object sender, EventArgs e)
		{
			TextBox tb = sender as TextBox;
			oldValue = tb.Text;
			Reg me = registers[tb.Name];
			statusBeforeEdit = me.status;
			me.status = RegisterStatus.Blocked;
			registers[tb.Name] = me;
		}

		private void textBoxLeave(object sender, EventArgs e)
		{
			// While silentUpdate is set, leaving a box stores nothing and the register stays
			// Blocked.
			if (silentUpdate)
				return;
			TextBox tb = sender as TextBox;
			Reg me = registers[tb.Name];
			switch (registers[tb.Name].size)
			{
				case RegisterSize.u16:
					{
						{
							ushort r;
							// Parsing only checks that the text fits the size; the text itself is
							// stored, e.g. "70000" fails for u16 and reverts.
							if (!ushort.TryParse(tb.Text, out r))
							{
								tb.Text = oldValue;
								me.status = statusBeforeEdit;
								registers[tb.Name] = me;
								return;
							}
						}
						break;
					}

				case RegisterSize.s16:
					{
						{
							short r;
							if (!short.TryParse(tb.Text, out r))
							{
								tb.Text = oldValue;
								me.status = statusBeforeEdit;
								registers[tb.Name] = me;
								return;
							}
						}
						break;
					}
				case RegisterSize.u32:
					{
						{
							uint result;
							if (!uint.TryParse(tb.Text, out result))
							{
								tb.Text = oldValue;
								me.status = statusBeforeEdit;
								registers[tb.Name] = me;
								return;
							}
						}
						break;
					}
				case RegisterSize.s32:
					{
						{
							int result;
							if (!int.TryParse(tb.Text, out result))
							{
								tb.Text = oldValue;
								me.status = statusBeforeEdit;
								registers[tb.Name] = me;
								return;
							}
						}
						break;
					}
			}
			me.status = RegisterStatus.Changed;

			string[] list = new string[] { "TEMPERATURE_OFFSET", "HUMIDITY_OFFSET", "ACTUAL_SETPOINT", "EFFECTIVE_SETPOINT", "OFFSET_SETPOINT", 
											"SETPOINT_STEP", "SETPOINT_LOW_LIMIT", "SETPOINT_HIGH_LIMIT", "SETPOINT_DEFAULT", "SETPOINT_OFFSET_RANGE"};
			bool exists = false;
			foreach (var name in list)
			{
				if (tb.Name.Equals(name))
					exists = true;
			}
			// Listed registers are stored times ten, e.g. "21.5" becomes "215"; Convert.ToSingle
			// uses the current culture.
			if (exists)
			{
				me.value = (Convert.ToSingle(tb.Text) * 10).ToString();
			}
			else 
				me.value = tb.Text;

			registers[tb.Name] = me;
		}

		private void nameTextBoxLeave(object sender, EventArgs e)
		{
			if (silentUpdate)
				return;
			TextBox tb = sender as TextBox;
			if (tb.Text.Length > 4)
			{
				tb.Text = oldValue;
				Reg me = registers[tb.Name];
				me.status = statusBeforeEdit;
				registers[tb.Name] = me;
				(getControls().Controls.Find(tb.Name + "_LABEL", true)[0] as Label).Text = "Name must contain max 4 ASCII characters.";
				(getControls().Controls.Find(tb.Name + "_LABEL", true)[0] as Label).ForeColor = Color.Red;
				return;
			}
			foreach (char z in tb.Text)
			{
				// Allowed characters are '0' through ']' (digits, uppercase letters and some
				// punctuation), lowercase letters and space.
				if (((z < '0' || z > ']') && !(z >= 'a' && z <= 'z')) && !(z == ' '))
				{
					tb.Text = oldValue;
					Reg me = registers[tb.Name];
					me.status = statusBeforeEdit;
					registers[tb.Name] = me;
					(getControls().Controls.Find(tb.Name + "_LABEL", true)[0] as Label).Text = "Name must contain max 4 ASCII characters.";
					(getControls().Controls.Find(tb.Name + "_LABEL", true)[0] as Label).ForeColor = Color.Red;
					return;
				}
			}
			{
				tb.Text = tb.Text.ToUpper();
				byte[] arr = Encoding.ASCII.GetBytes(tb.Text);
				byte[] temp = new byte[] { 0, 0, 0, 0 };
				// Shorter names are padded with zero bytes, e.g. "AB" becomes 41 42 00 00.
				Array.Copy(arr, temp, arr.Length);
				// Bytes are swapped within each pair, e.g. "ABCD" is stored as "BADC".
				string text = Encoding.ASCII.GetString(changeOrderOfArray(temp));
				Reg me = registers[tb.Name];
				me.status = RegisterStatus.Changed;

				me.value = text;
				registers[tb.Name] = me;
			}

			(getControls().Controls.Find(tb.Name + "_LABEL", true)[0] as Label).Text = string.Empty;
		}
		/// <summary>
		/// Needs at least four elements; only the first four are used.
		/// </summary>
		private byte[] changeOrderOfArray(byte[] values)
		{
			byte[] temp = new byte[4];
			temp[0] = values[1];
			temp[1] = values[0];
			temp[2] = values[3];
			temp[3] = values[2];
			return temp;
		}
		private string revertStringFromRegister(string registerName)
		{
			try
			{
				// A stored value shorter than four bytes makes the indexing throw, and "UNKN" is
				// returned.
				byte[] temp = changeOrderOfArray(Encoding.ASCII.GetBytes(registers[registerName].value.ToString()));
				return Encoding.ASCII.GetString(temp).ToUpper();
			}
			catch
			{
				return "UNKN";
			}
		}
		#endregion
	}
}
