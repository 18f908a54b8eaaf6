/*
 * Collects match settings for basketball or volleyball in a modal dialog: the mode, team names,
 * serial ports, baud rate and game length in minutes. The constructor fills the port list and the
 * minute combo, and the caller can then push earlier choices into the controls through the
 * write-only STATE, STRINGSP and Baud setters. When OK passes validation, Setting_OK copies the
 * control values into the plain properties and closes with DialogResult true, so the caller reads
 * those properties after ShowDialog returns.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;

namespace SportsMerge
{
	public partial class BasketVolleySettingForm : Window
	{
		public string home_name { get; set; }
		public string away_name { get; set; }
		/// <summary>
		/// Setting_OK stores 1 for basketball and 2 for volleyball.
		/// </summary>
		public int state { get; set; }
		public int BaudRate { get; set; }
		public int BaudIdx { get; set; }
		public int maxMinit { get; set; }
		public List<string> StringSP { get; set; }

		public int HOMENAMEIDX { get; set; }
		public int HOMESCORIDX { get; set; }
		public int HOMEJTIMEIDX { get; set; }
		public int HOMETFOULIDX { get; set; }
		public int TIMEIDX { get; set; }
		public int ROUNDIDX { get; set; }
		public int PLAYERIDX { get; set; }
		public int FOULIDX { get; set; }
		public int VIOLATIONIDX { get; set; }
		public int AWAYNAMEIDX { get; set; }
		public int AWAYSCORIDX { get; set; }
		public int AWAYJTIMEIDX { get; set; }
		public int AWAYTFOULIDX { get; set; }
		public int HOMEVSCOREIDX { get; set; }
		public int AWAYVSCOREIDX { get; set; }
		public int HOMEVSETSCOREIDX { get; set; }
		public int AWAYVSETSCOREIDX { get; set; }

		public int FONTHOMENAME { get; set; }
		public int FONTTIME { get; set; }
		public int FONTAWAYNAME { get; set; }
		public int FONTHOMESCORE { get; set; }
		public int FONTROUND { get; set; }
		public int FONTAWAYSCORE { get; set; }
		public int FONTPLAYER { get; set; }
		public int FONTFOUL { get; set; }
		public int FONTHOMETFOUL { get; set; }
		public int FONTVIOLATION { get; set; }
		public int FONTAWAYTFOUL { get; set; }
		public int FONTVHOMESCORE { get; set; }
		public int FONTVAWAYSCORE { get; set; }
		public int FONTVHOMESETSCORE { get; set; }
		public int FONTVAWAYSETSCORE { get; set; }

		/// <summary>
		/// Any value other than 1 or 2 leaves both radio buttons unchecked, so OK refuses to close
		/// until a mode is picked.
		/// </summary>
		public int STATE
		{
			set
			{
				rdo_basket.IsChecked = value == 1;
				rdo_volley.IsChecked = value == 2;
			}
		}

		/// <summary>
		/// Only names already in lst_port, which are the ports found at construction, get selected;
		/// any other name is skipped without notice.
		/// </summary>
		public List<string> STRINGSP
		{
			set
			{
				foreach (var port in value)
				{
					if (lst_port.Items.Contains(port))
						lst_port.SelectedItems.Add(port);
				}
			}
		}

		public int Baud
		{
			set
			{
				cmb_baud.SelectedIndex = value;
			}
		}

		public BasketVolleySettingForm()
		{
			InitializeComponent();

			// The port list is filled only once, so a port that appears later is not listed until
			// the dialog is opened again.
			foreach (var item in SerialPort.GetPortNames())
			{
				lst_port.Items.Add(item);
			}

			for (int i = 1; i <= 60; i++)
			{
				cmb_minit.Items.Add(i);
			}
			// The items are boxed ints from 1 to 60, so the value 10 selects the tenth item, and
			// Setting_OK can cast SelectedItem back to int.
			cmb_minit.SelectedValue = 10;

			Loaded += (s, e) => DataContext = this;
		}

		private void Setting_OK(object sender, RoutedEventArgs e)
		{
			if (rdo_basket.IsChecked != true && rdo_volley.IsChecked != true)
			{
				MessageBox.Show("모드를 선택하세요.", "INFO");
				return;
			}

			if (string.IsNullOrEmpty(txt_home.Text) || string.IsNullOrEmpty(txt_away.Text))
			{
				MessageBox.Show("팀명을 모두 입력 하세요.", "INFO");
				return;
			}

			state = rdo_basket.IsChecked == true ? 1 : 2;
			home_name = txt_home.Text;
			away_name = txt_away.Text;
			StringSP = lst_port.SelectedItems.Cast<string>().ToList();
			BaudRate = int.Parse(cmb_baud.Text);
			// BaudRate comes from the combo's text, while BaudIdx keeps its position, which a
			// caller can later pass back through Baud.
			BaudIdx = cmb_baud.SelectedIndex;
			maxMinit = (int)cmb_minit.SelectedItem;
			DialogResult = true;
			Close();
		}
	}
}
