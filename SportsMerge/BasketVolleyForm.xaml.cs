/*
 * Runs the operator window for a basketball or volleyball scoreboard: it edits a BasketVolleyBall
 * model and streams that model to one or more serial ports. Nothing is sent and the game controls
 * stay disabled until the settings dialog returns a state (1 for basketball, any other value for
 * volleyball), a baud rate and a list of port names; PortOpen must then run before ticks can
 * write. On every tick, Timer_Tick asks the model for a payload, masks it with four fresh random
 * key bytes and frames it. Button and key handlers change scores, possession, fouls, time-outs and
 * the clocks. The model's timer events report back when the game clock or the shot clock ends.
 */
using LibSports;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SportsMerge
{
	public partial class BasketVolleyForm : Window
	{
		/// <summary>
		/// Model bound as the window's DataContext; every handler reads or changes the game through
		/// it, and Timer_Tick serializes it.
		/// </summary>
		private BasketVolleyBall sports;

		/// <summary>
		/// One port per name in StringSP, rebuilt by PortOpen; an entry is set to null when a write
		/// to it fails.
		/// </summary>
		public SerialPort[] SP;
		private int BaudRate { get; set; }
		/// <summary>
		/// 0 until the settings dialog is accepted, then 1 for basketball or the dialog's other
		/// value for volleyball; it picks the packet type and which controls are live.
		/// </summary>
		private int state;
		/// <summary>
		/// Index of the port being opened, so the catch in PortOpen knows which name to drop.
		/// </summary>
		private int portIdx;
		/// <summary>
		/// Saved per-player foul counts keyed by the typed player number, filled by btn_Clear and
		/// read back in Key_Down.
		/// </summary>
		Dictionary<string, int> foulDic = new Dictionary<string, int>();
		public List<string> StringSP = new List<string>();
		private DispatcherTimer timer;
		/// <summary>
		/// Mirrors whether the game clock is stopped; TimeStart_Click toggles it and OnTimeEnd sets
		/// it back to true.
		/// </summary>
		private bool timeStopped = true;

		public BasketVolleyForm()
		{
			InitializeComponent();
			// Controls stay disabled until a sport is chosen in the settings dialog.
			ControlInit(false);

			sports = new BasketVolleyBall("sport.ini");

			// The model's timers are set up before the send timer starts, so the first tick
			// already finds a usable model.
			sports.InitTimer();
			// DispatcherTimer ticks on the window's thread, so Timer_Tick never runs at the same
			// time as a click handler.
			timer = new DispatcherTimer();
			timer.Interval = TimeSpan.FromMilliseconds(sports.PacketInterval);
			timer.Tick += Timer_Tick;
			timer.Start();

			this.DataContext = sports;
			// Both model events are hooked here for the whole life of the window.
			sports.OnTimeEnd += new EventHandler(OnTimeEnd);
			sports.OnViolationTimeEnd += new EventHandler(OnViolationTimeEnd);
		}

		/// <summary>
		/// Enables or disables the full set of game buttons and the foul panel in one call; the
		/// sport layouts then re-enable their own subset.
		/// </summary>
		private void ControlInit(bool enable)
		{
			btn_foul.IsEnabled = enable;
			btn_set.IsEnabled = enable;
			btn_reset.IsEnabled = enable;
			btn_timeStart.IsEnabled = enable;
			btn_violation.IsEnabled = enable;
			btn_violation14.IsEnabled = enable;
			btn_violation24.IsEnabled = enable;
			btn_home1score.IsEnabled = enable;
			btn_home2score.IsEnabled = enable;
			btn_home3score.IsEnabled = enable;
			btn_homeM1score.IsEnabled = enable;
			btn_homeM2score.IsEnabled = enable;
			btn_homeM3score.IsEnabled = enable;
			btn_away1score.IsEnabled = enable;
			btn_away2score.IsEnabled = enable;
			btn_away3score.IsEnabled = enable;
			btn_awayM1score.IsEnabled = enable;
			btn_awayM2score.IsEnabled = enable;
			btn_awayM3score.IsEnabled = enable;
			pnl_Foul.IsEnabled = enable;
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			// Nothing is sent before the settings dialog has set a state.
			if (state == 0)
				return;

			if (state == 1 || state == 2)
			{
				// If any port is null or closed, the whole tick is skipped, so after a failed
				// write no port gets data until PortOpen runs again.
				foreach (var sp in SP)
				{
					if (sp == null || !sp.IsOpen) return;
				}
			}

			// Frame layout: 0x02, type byte, 2-byte length, 4 key bytes, masked payload, checksum,
			// 0x03.
			var packets = new List<byte>();
			byte chksum = 0;

			byte[] data = sports.Packet(state);

			packets.Add(0x02);
			// 0x92 marks a basketball frame and 0x93 a volleyball frame; any other state adds no
			// type byte.
			if (state == 1)
				packets.Add(0x92);
			else if (state == 2)
				packets.Add(0x93);	

			// A new GUID per tick supplies the four key bytes, so the same payload is masked
			// differently each time.
			byte[] guidArr = Guid.NewGuid().ToByteArray();

			// xor
			for (int i = 0; i < data.Length; i++)
			{
				// Each payload byte is XORed with one of the first four key bytes, in the cycle
				// key[1], key[3], key[0], key[2]; for example data[5] uses key[3] because 5 % 4 is
				// 1.
				switch (i % 4)
				{
					case 0:
						data[i] = (byte)(data[i] ^ guidArr[1]);
						break;
					case 1:
						data[i] = (byte)(data[i] ^ guidArr[3]);
						break;
					case 2:
						data[i] = (byte)(data[i] ^ guidArr[0]);
						break;
					case 3:
						data[i] = (byte)(data[i] ^ guidArr[2]);
						break;
				}
			}
			// The length counts the four key bytes plus the payload: a 10-byte payload gives 14,
			// written as a 16-bit value in the machine's byte order.
			packets.AddRange(BitConverter.GetBytes((short)(data.Length + 4)));
			// The key bytes go out in plain order 0..3, so the receiver can undo the mask.
			packets.Add(guidArr[0]);
			packets.Add(guidArr[1]);
			packets.Add(guidArr[2]);
			packets.Add(guidArr[3]);
			packets.AddRange(data);

			// compute checksum..
			foreach (var p in packets)
				chksum += p;

			// The checksum is the byte sum of everything from 0x02 through the payload, wrapping
			// at 256; for example bytes 0xF0 and 0x20 add to 0x10.
			packets.Add(chksum);
			packets.Add(0x03);

			var packet = packets.ToArray();

			// send to multiple port..
			foreach (var sp in SP)
			{
				try
				{
					sp.Write(packet, 0, packet.Length);
				}
				catch (Exception ee)
				{
					// A failing port is nulled in place after its error box shows, so later ticks
					// stop at the null check until the ports are reopened.
					SP[Array.IndexOf(SP, sp)] = null;
					MessageBox.Show(this, ee.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Runs when the model reports the game clock has ended; the updates are marshalled onto
		/// the window's dispatcher.
		/// </summary>
		private void OnTimeEnd(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					// Puts the window back into the stopped state, the same as the stop branch of
					// TimeStart_Click, and re-enables settings, reset and fouls.
					btn_timeStart.Content = "시간시작\n    (F3)";
					btn_violation.IsEnabled = false;
					btn_setting.IsEnabled = true;
					btn_reset.IsEnabled = true;
					btn_foul.IsEnabled = true;
					timeStopped = true;
					sports.Btimestop = false;
					// The shot clock is refilled to 24 for the next period.
					sports.VIOLATION = 24;

					// The period counter goes up to 5 at most: 4 becomes 5, and 5 stays 5.
					if (sports.ROUND < 5)
						sports.ROUND += 1;
				}
			));
		}

		/// <summary>
		/// Runs when the shot clock ends: possession passes to the other side and the violation
		/// button is enabled again so the shot clock can be restarted.
		/// </summary>
		private void OnViolationTimeEnd(object sender, EventArgs e)
		{
			// attack 0 means home has possession (arrow on the home label) and 1 means away.
			if (sports.attack == 0)
			{
				sports.attack = 1;
				lbl_homeAtt.Content = "";
				lbl_awayAtt.Content = "◀";
			}
			else if (sports.attack == 1)
			{
				sports.attack = 0;
				lbl_homeAtt.Content = "▶";
				lbl_awayAtt.Content = "";
			}
			btn_violation.IsEnabled = true;
		}

		/// <summary>
		/// Basketball layout: all controls on, the volleyball score panel hidden, the set button
		/// off, and the violation button off until the game clock starts.
		/// </summary>
		private void ControlBasketball()
		{
			ControlInit(true);
			pnl_score.Visibility = Visibility.Hidden;

			pnl_Left.Visibility = Visibility.Visible;
			pnl_Center.Visibility = Visibility.Visible;
			pnl_right.Visibility = Visibility.Visible;

			btn_set.IsEnabled = false;
			btn_violation.IsEnabled = false;
		}

		/// <summary>
		/// Volleyball layout: all controls off except set and reset, with the basketball panels
		/// hidden.
		/// </summary>
		private void ControlVolleyball()
		{
			ControlInit(false);
			pnl_score.Visibility = Visibility.Visible;

			pnl_Left.Visibility = Visibility.Hidden;
			pnl_Center.Visibility = Visibility.Hidden;
			pnl_right.Visibility = Visibility.Hidden;

			btn_set.IsEnabled = true;

			btn_reset.IsEnabled = true;
		}


		/// <summary>
		/// Copies the current configuration into the settings dialog; only when the dialog returns
		/// true are the values copied back and the sport and ports set up again.
		/// </summary>
		private void setting_Click(object sender, RoutedEventArgs e)
		{
			var form = new BasketVolleySettingForm();
			form.Owner = this;
			form.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			form.home_name = sports.HOME_NAME;
			form.away_name = sports.AWAY_NAME;
			form.STRINGSP = sports.StringSP;
			form.STATE = state;
			form.Baud = sports.BaudIdx;
			form.HOMENAMEIDX = sports.homeNameIdx;
			form.HOMESCORIDX = sports.homeScoreIdx;
			form.HOMEJTIMEIDX = sports.homeJTimeIdx;
			form.HOMETFOULIDX = sports.homeTFoulIdx;
			form.TIMEIDX = sports.timeIdx;
			form.ROUNDIDX = sports.roundIdx;
			form.PLAYERIDX = sports.playerIdx;
			form.FOULIDX = sports.FoulIdx;
			form.VIOLATIONIDX = sports.violationIdx;
			form.AWAYNAMEIDX = sports.awayNameIdx;
			form.AWAYSCORIDX = sports.awayScoreIdx;
			form.AWAYJTIMEIDX = sports.awayJTimeIdx;
			form.AWAYTFOULIDX = sports.awayTFoulIdx;
			form.HOMEVSCOREIDX = sports.VhomeScoreIdx;
			form.AWAYVSCOREIDX = sports.VawayScoreIdx;
			form.HOMEVSETSCOREIDX = sports.VhomeSetScoreIdx;
			form.AWAYVSETSCOREIDX = sports.VawaySetScoreIdx;
			form.FONTHOMENAME = sports.fontHomeName;
			form.FONTTIME = sports.fontTime;
			form.FONTAWAYNAME = sports.fontAwayName;
			form.FONTHOMESCORE = sports.fontHomeScore;
			form.FONTROUND = sports.fontRound;
			form.FONTAWAYSCORE = sports.fontAwayScore;
			form.FONTPLAYER = sports.fontPlayer;
			form.FONTFOUL = sports.fontFoul;
			form.FONTHOMETFOUL = sports.fontHomeTFoul;
			form.FONTVIOLATION = sports.fontViolation;
			form.FONTAWAYTFOUL = sports.fontAwayTFoul;
			form.FONTVHOMESCORE = sports.fontVHomeScore;
			form.FONTVAWAYSCORE = sports.fontVAwayScore;
			form.FONTVHOMESETSCORE = sports.fontVHomeSetScore;
			form.FONTVAWAYSETSCORE = sports.fontVAwaySetScore;

			if (form.ShowDialog() == true)
			{
				// Baud rate and state must be stored before PortOpen below, which reads them.
				BaudRate = form.BaudRate;
				sports.BaudIdx = form.BaudIdx;
				state = form.state;
				sports.HOME_NAME = form.home_name;
				sports.AWAY_NAME = form.away_name;
				sports.homeNameIdx = form.HOMENAMEIDX;
				sports.homeScoreIdx = form.HOMESCORIDX;
				sports.homeJTimeIdx = form.HOMEJTIMEIDX;
				sports.homeTFoulIdx = form.HOMETFOULIDX;
				sports.timeIdx = form.TIMEIDX;
				sports.roundIdx = form.ROUNDIDX;
				sports.playerIdx = form.PLAYERIDX;
				sports.FoulIdx = form.FOULIDX;
				sports.violationIdx = form.VIOLATIONIDX;
				sports.awayNameIdx = form.AWAYNAMEIDX;
				sports.awayScoreIdx = form.AWAYSCORIDX;
				sports.awayJTimeIdx = form.AWAYJTIMEIDX;
				sports.awayTFoulIdx = form.AWAYTFOULIDX;
				sports.VhomeScoreIdx = form.HOMEVSCOREIDX;
				sports.VawayScoreIdx = form.AWAYVSCOREIDX;
				sports.VhomeSetScoreIdx = form.HOMEVSETSCOREIDX;
				sports.VawaySetScoreIdx = form.AWAYVSETSCOREIDX;

				// Called once the index values are copied and before the fonts are set.
				sports.ColorPropertyChanged();

				sports.fontHomeName = form.FONTHOMENAME;
				sports.fontTime = form.FONTTIME;
				sports.fontAwayName = form.FONTAWAYNAME;
				sports.fontHomeScore = form.FONTHOMESCORE;
				sports.fontRound = form.FONTROUND;
				sports.fontAwayScore = form.FONTAWAYSCORE;
				sports.fontPlayer = form.FONTPLAYER;
				sports.fontFoul = form.FONTFOUL;
				sports.fontHomeTFoul = form.FONTHOMETFOUL;
				sports.fontViolation = form.FONTVIOLATION;
				sports.fontAwayTFoul = form.FONTAWAYTFOUL;
				sports.fontVHomeScore = form.FONTVHOMESCORE;
				sports.fontVAwayScore = form.FONTVAWAYSCORE;
				sports.fontVHomeSetScore = form.FONTVHOMESETSCORE;
				sports.fontVAwaySetScore = form.FONTVAWAYSETSCORE;

				// For basketball, the wall-clock timer is stopped and the game clock is reset to
				// the dialog's full minutes at zero seconds, with a 24-second shot clock.
				if (state == 1)
				{
					if (sports.Nowtimer.IsEnabled)
					{
						sports.nowTimeStop();
					}
					pnl_EX.Visibility = Visibility.Visible;

					ControlBasketball();
					sports.maxMinit = form.maxMinit;
					sports.second = 0;
					sports.minit = form.maxMinit;
					sports.VIOLATION = 24;
					sports.timeSetting();
				}
				else
				{
					// For volleyball, the wall-clock timer is started if it is not already
					// running.
					if (!sports.Nowtimer.IsEnabled)
					{
						sports.nowTime();
					}
					pnl_EX.Visibility = Visibility.Hidden;

					ControlVolleyball();
				}

				// The window and the model hold the same list object, so names dropped by PortOpen
				// are dropped from the model's list too.
				StringSP = form.StringSP;

				sports.StringSP = form.StringSP;

				PortOpen();

				if (state == 1)
				{
					sports.STATE = "BASKETBALL";
				}
				else
				{
					sports.STATE = "VOLLEYBALL";
				}

				// Changing the settings clears both sides' time-out markers.
				lbl_homeJtime.Content = "";
				sports.home_Jtime = 0;
				lbl_awayJtime.Content = "";
				sports.away_Jtime = 0;
			}
		}
		/// <summary>
		/// Closes any open ports, then builds and opens one 8N1 port per name at BaudRate. If any
		/// step throws, the error is shown, the name at portIdx is removed and the whole method
		/// runs again. Ports opened earlier in the failed pass are closed by that next pass. Each
		/// retry has one fewer name, so the recursion ends with every remaining port open or with
		/// an empty array.
		/// </summary>
		private void PortOpen()
		{
			try
			{
				if (SP != null)
				{
					for (int i = 0; i < SP.Count(); i++)
					{
						if (SP[i] != null && SP[i].IsOpen)
							SP[i].Close();
					}
				}

				SP = new SerialPort[StringSP.Count];

				for (int i = 0; i < StringSP.Count; i++)
				{
					SP[i] = new SerialPort();
					SP[i].BaudRate = BaudRate;
					SP[i].DataBits = 8;
					SP[i].Parity = Parity.None;
					SP[i].StopBits = StopBits.One;
					SP[i].PortName = StringSP[i];
					portIdx = i;
					SP[i].Open();
				}
			}
			catch (Exception ee)
			{
				MessageBox.Show(this, ee.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

				StringSP.RemoveAt(portIdx);
				PortOpen();
			}
		}

		/// <summary>
		/// Mouse handler for the clickable labels, which are told apart by their Tag. Tags 4 and 5
		/// set possession; other tags add on a left click and subtract on a right click.
		/// </summary>
		private void Plus_Click(object sender, MouseButtonEventArgs e)
		{
			if (state == 0)
				return;

			var elem = sender as Label;

			if (elem != null)
			{
				// Compares the left button's state with the state of the button that raised the
				// event, to tell left clicks from right clicks.
				if (e.LeftButton == e.ButtonState)
				{
					if (elem.Tag.ToString() == "4")
					{
						// The start caption means the game clock is stopped, so only possession
						// changes; while running, the shot clock is stopped and started again
						// around the change.
						if (btn_timeStart.Content.ToString() == "시간시작\n    (F3)")
						{
							sports.attack = 0;
							lbl_homeAtt.Content = "▶";
							lbl_awayAtt.Content = "";
						}
						else
						{
							sports.ViolationStop();
							sports.attack = 0;
							lbl_homeAtt.Content = "▶";
							lbl_awayAtt.Content = "";

							sports.ViolationStart();
						}
						return;
					}
					if (elem.Tag.ToString() == "5")
					{
						if (btn_timeStart.Content.ToString() == "시간시작\n    (F3)")
						{
							sports.attack = 1;
							lbl_homeAtt.Content = "";
							lbl_awayAtt.Content = "◀";
						}
						else
						{
							sports.ViolationStop();
							sports.attack = 1;
							lbl_homeAtt.Content = "";
							lbl_awayAtt.Content = "◀";

							sports.ViolationStart();
						}
						return;
					}
					// Tags 1 and 2 do nothing in basketball; in volleyball they also move
					// possession before the score is added.
					if (elem.Tag.ToString() == "1" || elem.Tag.ToString() == "2")
					{
						if (state == 1) return;
						AttackChange(int.Parse(elem.Tag.ToString()));
					}

					sports.ScorePlus(int.Parse(elem.Tag.ToString()));
				}
				else if (e.RightButton == e.ButtonState)
				{
					if (elem.Tag.ToString() == "1" || elem.Tag.ToString() == "2")
					{
						if (state == 1) return;
					}
					// A right click on a label showing "0" is ignored, so the value does not go
					// below zero.
					if (elem.Content.ToString() == "0")
					{
						return;
					}
					// Tag 3 is not decremented while the round label shows 1.
					if (elem.Tag.ToString() == "3" && lbl_round.Content.ToString() == "1")
					{
						return;
					}
					sports.ScoreMinus(int.Parse(elem.Tag.ToString()));
				}
			}
		}

		/// <summary>
		/// Sets possession from the parity of a tag value, with the sport deciding the direction.
		/// In basketball an odd value gives away possession: v = 3 gives 3 % 2 = 1, so attack is 1.
		/// In volleyball an odd value gives home possession. A negative odd value has a remainder
		/// of -1 in C#, so it matches neither branch.
		/// </summary>
		private void AttackChange(int v)
		{
			if (state == 1)
			{
				if (v % 2 == 1)
				{
					sports.attack = 1;
					lbl_homeAtt.Content = "";
					lbl_awayAtt.Content = "◀";
				}
				else if (v % 2 == 0)
				{
					sports.attack = 0;
					lbl_homeAtt.Content = "▶";
					lbl_awayAtt.Content = "";
				}
			}
			else if (state == 2)
			{
				if (v % 2 == 1)
				{
					sports.attack = 0;
					lbl_homeAtt.Content = "▶";
					lbl_awayAtt.Content = "";
				}
				else if (v % 2 == 0)
				{
					sports.attack = 1;
					lbl_homeAtt.Content = "";
					lbl_awayAtt.Content = "◀";
				}

			}
		}

		/// <summary>
		/// Adds to the score for the button's Tag. Tags 33, 34, 35, 37, 38 and 39 only add; every
		/// other tag also moves possession by parity and stops the shot clock.
		/// </summary>
		private void btn_Click(object sender, RoutedEventArgs e)
		{
			var elem = sender as Button;

			if (elem != null)
			{
				sports.ScorePlus(int.Parse(elem.Tag.ToString()));

				if (elem.Tag.ToString() == "33")
				{
					return;
				}
				if (elem.Tag.ToString() == "34")
				{
					return;
				}
				if (elem.Tag.ToString() == "35")
				{
					return;
				}
				if (elem.Tag.ToString() == "37")
				{
					return;
				}
				if (elem.Tag.ToString() == "38")
				{
					return;
				}
				if (elem.Tag.ToString() == "39")
				{
					return;
				}

				AttackChange(int.Parse(elem.Tag.ToString()));

				btn_Change();
			}
		}
		/// <summary>
		/// Stops the shot clock and enables the button that starts it again.
		/// </summary>
		private void btn_Change()
		{	
			sports.ViolationStop();
			btn_violation.IsEnabled = true;
		}

		/// <summary>
		/// Moves the volleyball game to the next set and clears the time-out marker labels.
		/// </summary>
		private void Set_Click(object sender, RoutedEventArgs e)
		{
			sports.VolleyballSet();
			lbl_homeJtime.Content = "";
			lbl_awayJtime.Content = "";
		}

		/// <summary>
		/// After confirmation, sets possession to home, clears time-outs and the saved foul counts,
		/// then resets the model.
		/// </summary>
		private void Reset_Click(object sender, RoutedEventArgs e)
		{
			var result = MessageBox.Show("전체 초기화 하시겠습니까?", "INFO", MessageBoxButton.OKCancel);
			if (result == MessageBoxResult.OK)
			{
				sports.attack = 0;
				lbl_homeAtt.Content = "▶";
				lbl_awayAtt.Content = "";
				lbl_homeJtime.Content = "";
				sports.home_Jtime = 0;
				lbl_awayJtime.Content = "";
				sports.away_Jtime = 0;
				foulDic.Clear();
				sports.Reset();
			}
		}
		/// <summary>
		/// Each click moves a side's time-out marker (tag 8 home, tag 9 away) to the next value. In
		/// volleyball the cycle is 0, 1, 2, 0; in any other state it is 0, 1, 2, 3, 0.
		/// </summary>
		private void JTime_Click(object sender, MouseButtonEventArgs e)
		{	
			var elem = sender as Label;

			if (elem != null)
			{	
				if (elem.Tag.ToString() == "8")
				{	
					if(state == 2)
					{
						if (sports.home_Jtime == 0)
						{
							lbl_homeJtime.Content = "  ■";
							sports.home_Jtime = 1;
						}
						else if (sports.home_Jtime == 1)
						{
							lbl_homeJtime.Content = "  ■ ■";
							sports.home_Jtime = 2;
						}
						else if (sports.home_Jtime == 2)
						{
							lbl_homeJtime.Content = "";
							sports.home_Jtime = 0;
						}
					}
					else
					{
						if (sports.home_Jtime == 0)
						{
							lbl_homeJtime.Content = "■";
							sports.home_Jtime = 1;
						}
						else if (sports.home_Jtime == 1)
						{
							lbl_homeJtime.Content = "■ ■";
							sports.home_Jtime = 2;
						}
						else if (sports.home_Jtime == 2)
						{
							lbl_homeJtime.Content = "■ ■ ■";
							sports.home_Jtime = 3;
						}
						else if (sports.home_Jtime == 3)
						{
							lbl_homeJtime.Content = "";
							sports.home_Jtime = 0;
						}
					}
					
				}
				else if(elem.Tag.ToString() == "9")
				{
					if (state == 2)
					{
						if (sports.away_Jtime == 0)
						{
							lbl_awayJtime.Content = "  ■";
							sports.away_Jtime = 1;
						}
						else if (sports.away_Jtime == 1)
						{
							lbl_awayJtime.Content = "  ■ ■";
							sports.away_Jtime = 2;
						}
						else if (sports.away_Jtime == 2)
						{
							lbl_awayJtime.Content = "";
							sports.away_Jtime = 0;
						}
					}
					else
					{
						if (sports.away_Jtime == 0)
						{
							lbl_awayJtime.Content = "■";
							sports.away_Jtime = 1;
						}
						else if (sports.away_Jtime == 1)
						{
							lbl_awayJtime.Content = "■ ■";
							sports.away_Jtime = 2;
						}
						else if (sports.away_Jtime == 2)
						{
							lbl_awayJtime.Content = "■ ■ ■";
							sports.away_Jtime = 3;
						}
						else if (sports.away_Jtime == 3)
						{
							lbl_awayJtime.Content = "";
							sports.away_Jtime = 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets both the foul player display and the foul count display to "0".
		/// </summary>
		private void PlayerFoul_Click(object sender, RoutedEventArgs e)
		{
			sports.PLAYERFOUL = "0";
			sports.PLAYERFOUL_NUM = "0";
		}

		/// <summary>
		/// Starts or stops the game clock. While it runs, settings and reset are disabled and the
		/// shot-clock start button is enabled; stopping reverses this. The caption set here is also
		/// what Plus_Click checks to tell whether the clock is running.
		/// </summary>
		private void TimeStart_Click(object sender, RoutedEventArgs e)
		{
			if (timeStopped == true)
			{
				btn_timeStart.Content = "시간정지\n    (F3)";
				btn_setting.IsEnabled = false;
				btn_reset.IsEnabled = false;
				btn_violation.IsEnabled = true;
				timeStopped = false;

				sports.TimeStart();

			}

			else if (timeStopped == false)
			{
				btn_timeStart.Content = "시간시작\n    (F3)";
				btn_setting.IsEnabled = true;
				btn_reset.IsEnabled = true;
				btn_violation.IsEnabled = false;
				timeStopped = true;

				sports.timerStop();
			}
		}

		/// <summary>
		/// The button is disabled while the shot clock runs; btn_Change and OnViolationTimeEnd
		/// enable it again.
		/// </summary>
		private void ViolationStart_Click(object sender, RoutedEventArgs e)
		{
			btn_violation.IsEnabled = false;
			sports.ViolationStart();
		}

		/// <summary>
		/// Before closing, each open port gets a frame with type 0xA0 and zero length: 02 A0 00 00,
		/// then checksum 0xA2 (0x02 + 0xA0), then 03. The model's configuration is then saved.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if (SP != null)
			{
				for (int i = 0; i < SP.Count(); i++)
				{
					if (SP[i] != null && SP[i].IsOpen)
					{
						var packets = new List<byte>();
						byte chksum = 0;

						packets.Add(0x02);
						packets.Add(0xA0);
						packets.AddRange(BitConverter.GetBytes((short)0));

						foreach (var p in packets)
							chksum += p;

						packets.Add(chksum);
						packets.Add(0x03);
						var packet = packets.ToArray();

						SP[i].Write(packet, 0, packet.Length);
						SP[i].Close();
					}
				}
			}

			if (sports != null)
				sports.SaveConfig();

			base.OnClosed(e);
		}

		/// <summary>
		/// Sets the shot clock to 14 or 24 from the button's Tag; other tags do nothing.
		/// </summary>
		private void ViolationSecond_Click(object sender, RoutedEventArgs e)
		{
			var elem = sender as Button;

			if (elem != null)
			{
				if (elem.Tag.ToString() == "14")
				{
					sports.VIOLATION = 14;
					return;
				}

				if (elem.Tag.ToString() == "24")
				{
					sports.VIOLATION = 24;
					return;
				}
			}
		}

		/// <summary>
		/// Keyboard shortcuts work only in basketball: F3 toggles the game clock, F4 starts the
		/// shot clock when its button is enabled, and F5 or F6 set the shot clock to 14 or 24.
		/// </summary>
		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (state != 1)
				return;

			if (e.Key == Key.F3)
				TimeStart_Click(this, new RoutedEventArgs());
			else if (e.Key == Key.F4)
			{
				if (btn_violation.IsEnabled)
					ViolationStart_Click(this, new RoutedEventArgs());
			}
			else if (e.Key == Key.F5)
				sports.VIOLATION = 14;
			else if (e.Key == Key.F6)
				sports.VIOLATION = 24;
		}

		/// <summary>
		/// Adds a foul for one of ten player slots (tags 1 to 5 home, 6 to 10 away), but only once
		/// every player-number box is filled. A player already at 4 is left unchanged. Otherwise
		/// the player's count and the team total both go up by one, and the display shows the
		/// player number and the new count: with HOMEFOUL2 at 2, tag "2" makes it 3 and shows "3".
		/// </summary>
		private void btn_FoulP(object sender, RoutedEventArgs e)
		{
			if
				(
				string.IsNullOrEmpty(txt_homeFoul1.Text)
				|| string.IsNullOrEmpty(txt_homeFoul2.Text)
				|| string.IsNullOrEmpty(txt_homeFoul3.Text)
				|| string.IsNullOrEmpty(txt_homeFoul4.Text)
				|| string.IsNullOrEmpty(txt_homeFoul5.Text)
				|| string.IsNullOrEmpty(txt_awayFoul1.Text)
				|| string.IsNullOrEmpty(txt_awayFoul2.Text)
				|| string.IsNullOrEmpty(txt_awayFoul3.Text)
				|| string.IsNullOrEmpty(txt_awayFoul4.Text)
				|| string.IsNullOrEmpty(txt_awayFoul5.Text)
				)
			{
				MessageBox.Show("선수번호를 모두 입력하세요.", "INFO");
				return;
			}

			var elem = sender as Button;

			if (elem != null)
			{
				var value = elem.Tag as string;

				if (value != null)
				{
					switch (value)
					{
						case "1":
                            if (sports.HOMEFOUL1 == 4) return;
                            sports.PLAYERFOUL = txt_homeFoul1.Text;
                            sports.PLAYERFOUL_NUM = (++sports.HOMEFOUL1).ToString();
							sports.HOME_FOUL += 1;
							break;
						case "2":
							if (sports.HOMEFOUL2 == 4) return;
							sports.PLAYERFOUL = txt_homeFoul2.Text;
							sports.PLAYERFOUL_NUM = (++sports.HOMEFOUL2).ToString();
							sports.HOME_FOUL += 1;
							break;
						case "3":
							if (sports.HOMEFOUL3 == 4) return;
							sports.PLAYERFOUL = txt_homeFoul3.Text;
							sports.PLAYERFOUL_NUM = (++sports.HOMEFOUL3).ToString();
							sports.HOME_FOUL += 1;
							break;
						case "4":
							if (sports.HOMEFOUL4 == 4) return;
							sports.PLAYERFOUL = txt_homeFoul4.Text;
							sports.PLAYERFOUL_NUM = (++sports.HOMEFOUL4).ToString();
							sports.HOME_FOUL += 1;
							break;
						case "5":
							if (sports.HOMEFOUL5 == 4) return;
							sports.PLAYERFOUL = txt_homeFoul5.Text;
							sports.PLAYERFOUL_NUM = (++sports.HOMEFOUL5).ToString();
							sports.HOME_FOUL += 1;
							break;
						case "6":
							if (sports.AWAYFOUL1 == 4) return;
							sports.PLAYERFOUL = txt_awayFoul1.Text;
							sports.PLAYERFOUL_NUM = (++sports.AWAYFOUL1).ToString();
							sports.AWAY_FOUL += 1;
							break;
						case "7":
							if (sports.AWAYFOUL2 == 4) return;
							sports.PLAYERFOUL = txt_awayFoul2.Text;
							sports.PLAYERFOUL_NUM = (++sports.AWAYFOUL2).ToString();
							sports.AWAY_FOUL += 1;
							break;
						case "8":
							if (sports.AWAYFOUL3 == 4) return;
							sports.PLAYERFOUL = txt_awayFoul3.Text;
							sports.PLAYERFOUL_NUM = (++sports.AWAYFOUL3).ToString();
							sports.AWAY_FOUL += 1;
							break;
						case "9":
							if (sports.AWAYFOUL4 == 4) return;
							sports.PLAYERFOUL = txt_awayFoul4.Text;
							sports.PLAYERFOUL_NUM = (++sports.AWAYFOUL4).ToString();
							sports.AWAY_FOUL += 1;
							break;
						case "10":
							if (sports.AWAYFOUL5 == 4) return;
							sports.PLAYERFOUL = txt_awayFoul5.Text;
							sports.PLAYERFOUL_NUM = (++sports.AWAYFOUL5).ToString();
							sports.AWAY_FOUL += 1;
							break;
					}

				}
			}
		}

		/// <summary>
		/// Takes back a foul for a slot under the same ten-box check; a count already at 0 is left
		/// unchanged, and otherwise the player's count and the team total both go down by one.
		/// </summary>
		private void btn_FoulM(object sender, RoutedEventArgs e)
		{

			if
				(
				string.IsNullOrEmpty(txt_homeFoul1.Text)
				|| string.IsNullOrEmpty(txt_homeFoul2.Text)
				|| string.IsNullOrEmpty(txt_homeFoul3.Text)
				|| string.IsNullOrEmpty(txt_homeFoul4.Text)
				|| string.IsNullOrEmpty(txt_homeFoul5.Text)
				|| string.IsNullOrEmpty(txt_awayFoul1.Text)
				|| string.IsNullOrEmpty(txt_awayFoul2.Text)
				|| string.IsNullOrEmpty(txt_awayFoul3.Text)
				|| string.IsNullOrEmpty(txt_awayFoul4.Text)
				|| string.IsNullOrEmpty(txt_awayFoul5.Text)
				)
			{
				MessageBox.Show("선수번호를 모두 입력하세요.", "INFO");
				return;
			}

			var elem = sender as Button;

			if (elem != null)
			{
				var value = elem.Tag as string;

				if (value != null)
				{
					switch (value)
					{
						case "1":
                            if (sports.HOMEFOUL1 <= 0) return;
                            sports.HOMEFOUL1--;
							sports.HOME_FOUL -= 1;
							break;
						case "2":
							if (sports.HOMEFOUL2 <= 0) return;
							sports.HOMEFOUL2--;
							sports.HOME_FOUL -= 1;
							break;
						case "3":
							if (sports.HOMEFOUL3 <= 0) return;
							sports.HOMEFOUL3--;
							sports.HOME_FOUL -= 1;
							break;
						case "4":
							if (sports.HOMEFOUL4 <= 0) return;
							sports.HOMEFOUL4--;
							sports.HOME_FOUL -= 1;
							break;
						case "5":
							if (sports.HOMEFOUL5 <= 0) return;
							sports.HOMEFOUL5--;
							sports.HOME_FOUL -= 1;
							break;
						case "6":
							if (sports.AWAYFOUL1 <= 0) return;
							sports.AWAYFOUL1--;
							sports.AWAY_FOUL -= 1;
							break;
						case "7":
							if (sports.AWAYFOUL2 <= 0) return;
							sports.AWAYFOUL2--;
							sports.AWAY_FOUL -= 1;
							break;
						case "8":
							if (sports.AWAYFOUL3 <= 0) return;
							sports.AWAYFOUL3--;
							sports.AWAY_FOUL -= 1;
							break;
						case "9":
							if (sports.AWAYFOUL4 <= 0) return;
							sports.AWAYFOUL4--;
							sports.AWAY_FOUL -= 1;
							break;
						case "10":
							if (sports.AWAYFOUL5 <= 0) return;
							sports.AWAYFOUL5--;
							sports.AWAY_FOUL -= 1;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Empties a player slot. The slot's current count is first stored in foulDic under the
		/// typed number, replacing any earlier value, so the count can come back when that number
		/// is entered again. The key is the number text alone, whichever side it came from.
		/// </summary>
		private void btn_Clear(object sender, RoutedEventArgs e)
		{
			var elem = sender as Button;

			if (elem != null)
			{
				var value = elem.Tag as string;

				if (value != null)
				{
					switch (value)
					{
						case "1":
                            if (!foulDic.ContainsKey(txt_homeFoul1.Text))
                                foulDic.Add(txt_homeFoul1.Text, sports.HOMEFOUL1);
                            else
                                foulDic[txt_homeFoul1.Text] = sports.HOMEFOUL1;
							txt_homeFoul1.Text = "";
							sports.HOMEFOUL1 = 0;
							break;
						case "2":
                            if (!foulDic.ContainsKey(txt_homeFoul2.Text))
                                foulDic.Add(txt_homeFoul2.Text, sports.HOMEFOUL2);
                            else
                                foulDic[txt_homeFoul2.Text] = sports.HOMEFOUL2;
							txt_homeFoul2.Text = "";
							sports.HOMEFOUL2 = 0;
							break;
						case "3":
                            if (!foulDic.ContainsKey(txt_homeFoul3.Text))
                                foulDic.Add(txt_homeFoul3.Text, sports.HOMEFOUL3);
                            else
                                foulDic[txt_homeFoul3.Text] = sports.HOMEFOUL3;
							txt_homeFoul3.Text = "";
							sports.HOMEFOUL3 = 0;
							break;
						case "4":
                            if (!foulDic.ContainsKey(txt_homeFoul4.Text))
                                foulDic.Add(txt_homeFoul4.Text, sports.HOMEFOUL4);
                            else
                                foulDic[txt_homeFoul4.Text] = sports.HOMEFOUL4;
							txt_homeFoul4.Text = "";
							sports.HOMEFOUL4 = 0;
							break;
						case "5":
                            if (!foulDic.ContainsKey(txt_homeFoul5.Text))
                                foulDic.Add(txt_homeFoul5.Text, sports.HOMEFOUL5);
                            else
                                foulDic[txt_homeFoul5.Text] = sports.HOMEFOUL5;
							txt_homeFoul5.Text = "";
							sports.HOMEFOUL5 = 0;
							break;
						case "6":
                            if (!foulDic.ContainsKey(txt_awayFoul1.Text))
                                foulDic.Add(txt_awayFoul1.Text, sports.AWAYFOUL1);
                            else
                                foulDic[txt_awayFoul1.Text] = sports.AWAYFOUL1;
							txt_awayFoul1.Text = "";
							sports.AWAYFOUL1 = 0;
							break;
						case "7":
                            if (!foulDic.ContainsKey(txt_awayFoul2.Text))
                                foulDic.Add(txt_awayFoul2.Text, sports.AWAYFOUL2);
                            else
                                foulDic[txt_awayFoul2.Text] = sports.AWAYFOUL2;
							txt_awayFoul2.Text = "";
							sports.AWAYFOUL2 = 0;
							break;
						case "8":
                            if (!foulDic.ContainsKey(txt_awayFoul3.Text))
                                foulDic.Add(txt_awayFoul3.Text, sports.AWAYFOUL3);
                            else
                                foulDic[txt_awayFoul3.Text] = sports.AWAYFOUL3;
							txt_awayFoul3.Text = "";
							sports.AWAYFOUL3 = 0;
							break;
						case "9":
                            if (!foulDic.ContainsKey(txt_awayFoul4.Text))
                                foulDic.Add(txt_awayFoul4.Text, sports.AWAYFOUL4);
                            else
                                foulDic[txt_awayFoul4.Text] = sports.AWAYFOUL4;
							txt_awayFoul4.Text = "";
							sports.AWAYFOUL4 = 0;
							break;
						case "10":
                            if (!foulDic.ContainsKey(txt_awayFoul5.Text))
                                foulDic.Add(txt_awayFoul5.Text, sports.AWAYFOUL5);
                            else
                                foulDic[txt_awayFoul5.Text] = sports.AWAYFOUL5;
							txt_awayFoul5.Text = "";
							sports.AWAYFOUL5 = 0;
							break;
					}
				}
			}
		}
		private void Key_Down(object sender, KeyEventArgs e)
		{
			// Only digit keys and Backspace reach the box; Enter is also marked handled here but
			// is still acted on below.
			if (!(Key.D0 <= e.Key && Key.D9 >= e.Key || Key.NumPad0 <= e.Key && Key.NumPad9 >= e.Key))
			{
				if (e.Key != Key.Back)
				{
					e.Handled = true;
				}
			}

			if (e.Key == Key.Enter)
			{
				var elem = sender as TextBox;
				if (elem != null)
				{
					{
						// When the entered number has a saved count, that count is restored into
						// the slot whose box raised the event, found by the box's name.
						if (foulDic.ContainsKey(elem.Text))
						{
							switch (elem.Name)
							{
								case "txt_homeFoul1": sports.HOMEFOUL1 = foulDic[elem.Text]; break;
								case "txt_homeFoul2": sports.HOMEFOUL2 = foulDic[elem.Text]; break;
								case "txt_homeFoul3": sports.HOMEFOUL3 = foulDic[elem.Text]; break;
								case "txt_homeFoul4": sports.HOMEFOUL4 = foulDic[elem.Text]; break;
								case "txt_homeFoul5": sports.HOMEFOUL5 = foulDic[elem.Text]; break;
								case "txt_awayFoul1": sports.AWAYFOUL1 = foulDic[elem.Text]; break;
								case "txt_awayFoul2": sports.AWAYFOUL2 = foulDic[elem.Text]; break;
								case "txt_awayFoul3": sports.AWAYFOUL3 = foulDic[elem.Text]; break;
								case "txt_awayFoul4": sports.AWAYFOUL4 = foulDic[elem.Text]; break;
								case "txt_awayFoul5": sports.AWAYFOUL5 = foulDic[elem.Text]; break;
							}
						}
					}

					// Focus moves to the foul button, so the next Enter or Space can record a foul
					// without another click.
					this.Activate();
					btn_foul.Focus();
				}
			}
		}
	}
}
