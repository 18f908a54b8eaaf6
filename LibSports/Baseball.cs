/*
 * Keeps the live state of a baseball scoreboard and exposes it two ways: as bindable properties
 * for a display, and as a fixed-layout byte packet. The state covers the half-inning counter,
 * per-inning runs, hits, errors, walks, the ball/strike/out count, the batting order and the
 * palette choices. Scoring methods change private counters, call into each other (a third strike
 * calls Out_Plus, a third out calls NextTurn), and then raise PropertyChanged for the properties
 * they affect. A JSON file named at construction supplies names, the serial port string, the baud
 * index and palette indices, and SaveConfig writes them back. A background thread started by the
 * constructor turns the hit and error lamps off after a few seconds, and Dispose stops it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Media;
using Newtonsoft.Json.Linq;

namespace LibSports
{
    /// <summary>
    /// play_turn drives most derived state: its low bit picks the batting team and its upper bits
    /// pick the inning. The color properties, getPlayerColor and getScoreColor read it live, so
    /// callers must raise the matching update_* notifications after changing the turn.
    /// </summary>
    public class Baseball : Sports, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Sizes both per-inning score arrays. Packet also uses it as the byte width of each
        /// team-name field: 12 bytes, which holds 6 UTF-16 characters.
        /// </summary>
        private const int MAX_PLAY_ROUND = 12;
        /// <summary>
        /// Number of seconds HIT_LED or ERROR_LED stays true after Hit or Error sets its timer.
        /// </summary>
        private const int LED_SHOW_SEC = 3;
        /// <summary>
        /// Counts half-innings from 0. Even values mean the away team bats and odd values mean the
        /// home team bats; for example, 5 is the home half of inning index 2.
        /// </summary>
        private int play_turn;
        public bool AWAY_TURN => (play_turn % 2) == 0;
        public bool HOME_TURN => (play_turn % 2) == 1;
        /// <summary>
        /// Zero-based inning index, so it selects the score cell for the current half; play_turn 5
        /// gives 2, which maps to HOME_SCORE_3.
        /// </summary>
        public int PLAY_ROUND => (play_turn / 2);
        private string away_name;
        private int away_hit;
        private int away_error;
        private int away_4ball;
        private string home_name;
        private int home_hit;
        private int home_error;
        private int home_4ball;

        /// <summary>
        /// These hold the current batter's count: balls 0–3 and strikes 0–2 between calls, since
        /// the plus methods reset them at 4 and 3; outs reset at 3 through NextTurn.
        /// </summary>
        private int ball_count;
        private int strike_count;
        private int out_count;

        public string AWAY_NAME {
            get => away_name;
            set
            {
                away_name = value;
                OnPropertyChanged("AWAY_NAME");
            }
        }
        public string HOME_NAME {
            get => home_name;
            set
            {
                home_name = value;
                OnPropertyChanged("HOME_NAME");
            }
        }
        /// <summary>
        /// A cell below zero is an inning not yet reached and shows as blank. Reset fills every
        /// cell with -1 and NextTurn or Score_Plus opens cells by setting them to 0.
        /// </summary>
        public string AWAY_SCORE_1 => (away_score[0] >= 0) ? $"{away_score[0]}" : string.Empty;
        public string HOME_SCORE_1 => (home_score[0] >= 0) ? $"{home_score[0]}" : string.Empty;
        public string AWAY_SCORE_2 => (away_score[1] >= 0) ? $"{away_score[1]}" : string.Empty;
        public string HOME_SCORE_2 => (home_score[1] >= 0) ? $"{home_score[1]}" : string.Empty;
        public string AWAY_SCORE_3 => (away_score[2] >= 0) ? $"{away_score[2]}" : string.Empty;
        public string HOME_SCORE_3 => (home_score[2] >= 0) ? $"{home_score[2]}" : string.Empty;
        public string AWAY_SCORE_4 => (away_score[3] >= 0) ? $"{away_score[3]}" : string.Empty;
        public string HOME_SCORE_4 => (home_score[3] >= 0) ? $"{home_score[3]}" : string.Empty;
        public string AWAY_SCORE_5 => (away_score[4] >= 0) ? $"{away_score[4]}" : string.Empty;
        public string HOME_SCORE_5 => (home_score[4] >= 0) ? $"{home_score[4]}" : string.Empty;
        public string AWAY_SCORE_6 => (away_score[5] >= 0) ? $"{away_score[5]}" : string.Empty;
        public string HOME_SCORE_6 => (home_score[5] >= 0) ? $"{home_score[5]}" : string.Empty;
        public string AWAY_SCORE_7 => (away_score[6] >= 0) ? $"{away_score[6]}" : string.Empty;
        public string HOME_SCORE_7 => (home_score[6] >= 0) ? $"{home_score[6]}" : string.Empty;
        public string AWAY_SCORE_8 => (away_score[7] >= 0) ? $"{away_score[7]}" : string.Empty;
        public string HOME_SCORE_8 => (home_score[7] >= 0) ? $"{home_score[7]}" : string.Empty;
        public string AWAY_SCORE_9 => (away_score[8] >= 0) ? $"{away_score[8]}" : string.Empty;
        public string HOME_SCORE_9 => (home_score[8] >= 0) ? $"{home_score[8]}" : string.Empty;
        public string AWAY_SCORE_10 => (away_score[9] >= 0) ? $"{away_score[9]}" : string.Empty;
        public string HOME_SCORE_10 => (home_score[9] >= 0) ? $"{home_score[9]}" : string.Empty;
        public string AWAY_SCORE_11 => (away_score[10] >= 0) ? $"{away_score[10]}" : string.Empty;
        public string HOME_SCORE_11 => (home_score[10] >= 0) ? $"{home_score[10]}" : string.Empty;
        public string AWAY_SCORE_12 => (away_score[11] >= 0) ? $"{away_score[11]}" : string.Empty;
        public string HOME_SCORE_12 => (home_score[11] >= 0) ? $"{home_score[11]}" : string.Empty;

        /// <summary>
        /// Runs are the sum of the opened (non-negative) inning cells only, so blank -1 cells never
        /// lower the total.
        /// </summary>
        public string AWAY_RUNS => $"{CalcRuns(away_score)}";
        public string HOME_RUNS => $"{CalcRuns(home_score)}";
        public string AWAY_HITS => $"{away_hit}";
        public string HOME_HITS => $"{home_hit}";
        public string AWAY_ERRORS => $"{away_error}";
        public string HOME_ERRORS => $"{home_error}";
        public string AWAY_4BALL => $"{away_4ball}";
        public string HOME_4BALL => $"{home_4ball}";
        /// <summary>
        /// Each lamp is lit when the count reaches its position; ball_count 2 lights BALL_COUNT_1
        /// and BALL_COUNT_2 but not BALL_COUNT_3.
        /// </summary>
        public bool BALL_COUNT_1 => (ball_count >= 1);
        public bool BALL_COUNT_2 => (ball_count >= 2);
        public bool BALL_COUNT_3 => (ball_count >= 3);
        public bool STRIKE_COUNT_1 => (strike_count >= 1);
        public bool STRIKE_COUNT_2 => (strike_count >= 2);
        public bool OUT_COUNT_1 => (out_count >= 1);
        public bool OUT_COUNT_2 => (out_count >= 2);
        /// <summary>
        /// True only until the timer set by Hit or Error passes. The blink thread then raises the
        /// change so bindings read false again.
        /// </summary>
        public bool HIT_LED => (LED_Hit_Timer > DateTime.Now);
        public bool ERROR_LED => (LED_Error_Timer > DateTime.Now);
        /// <summary>
        /// The pitching side is always the fielding team, the opposite of the batting flag.
        /// </summary>
        public bool AWAY_PITCHER => (!AWAY_TURN);
        public bool HOME_PITCHER => (!HOME_TURN);
        /// <summary>
        /// The fielding team reports the all-false empty_player array, so no batter is marked for
        /// it.
        /// </summary>
        public bool[] AWAY_PLAYER => AWAY_TURN ? away_player : empty_player;
        public bool[] HOME_PLAYER => HOME_TURN ? home_player : empty_player;
        /// <summary>
        /// Each color property indexes ColorTable with a configurable number. Values outside 0–6,
        /// for example from the config file, make the getter throw IndexOutOfRangeException.
        /// </summary>
        public Brush AWAYNAME_COLOR => ColorTable[awayTeamC];
        public Brush AWAYTOTALSCORECOUNT_COLOR => ColorTable[awayTotalScoreCountC];
        public Brush AWAYHCOUNT_COLOR => ColorTable[awayHCountC];
        public Brush AWAYECOUNT_COLOR => ColorTable[awayECountC];
        public Brush AWAYBCOUNT_COLOR => ColorTable[awayBCountC];
        public Brush HOMENAME_COLOR => ColorTable[homeTeamC];
        public Brush HOMETOTALSCORECOUNT_COLOR => ColorTable[homeTotalScoreCountC];
        public Brush HOMEHCOUNT_COLOR => ColorTable[homeHCountC];
        public Brush HOMEECOUNT_COLOR => ColorTable[homeECountC];
        public Brush HOMEBCOUNT_COLOR => ColorTable[homeBCountC];
        public Brush ATTACK_COLOR => ColorTable[attackC];
        public Brush NOWPLAYER_COLOR => ColorTable[nowPlayerC];
        public Brush PITCHER_COLOR => ColorTable[pitcherC];
        public Brush B_COLOR => ColorTable[BC];
        public Brush S_COLOR => ColorTable[SC];
        public Brush O_COLOR => ColorTable[OC];
        public Brush H_COLOR => ColorTable[HC];
        public Brush E_COLOR => ColorTable[EC];
        public Brush FC_COLOR => ColorTable[FCC];
        /// <summary>
        /// Plain field rather than a notifying property. Setting it changes only the FC lamp byte
        /// in Packet and raises no PropertyChanged.
        /// </summary>
        public bool FC_LED = false;
        /// <summary>
        /// type 0 is away and 1 is home; num 0–8 are lineup slots, and 9 is the pitcher slot that
        /// the _P properties bind to.
        /// </summary>
        public Brush AWAYPLAYER_COLOR_1 => getPlayerColor(0, 0);
        public Brush AWAYPLAYER_COLOR_2 => getPlayerColor(0, 1);
        public Brush AWAYPLAYER_COLOR_3 => getPlayerColor(0, 2);
        public Brush AWAYPLAYER_COLOR_4 => getPlayerColor(0, 3);
        public Brush AWAYPLAYER_COLOR_5 => getPlayerColor(0, 4);
        public Brush AWAYPLAYER_COLOR_6 => getPlayerColor(0, 5);
        public Brush AWAYPLAYER_COLOR_7 => getPlayerColor(0, 6);
        public Brush AWAYPLAYER_COLOR_8 => getPlayerColor(0, 7);
        public Brush AWAYPLAYER_COLOR_9 => getPlayerColor(0, 8);
        public Brush AWAYPLAYER_COLOR_P => getPlayerColor(0, 9);
        public Brush HOMEPLAYER_COLOR_1 => getPlayerColor(1, 0);
        public Brush HOMEPLAYER_COLOR_2 => getPlayerColor(1, 1);
        public Brush HOMEPLAYER_COLOR_3 => getPlayerColor(1, 2);
        public Brush HOMEPLAYER_COLOR_4 => getPlayerColor(1, 3);
        public Brush HOMEPLAYER_COLOR_5 => getPlayerColor(1, 4);
        public Brush HOMEPLAYER_COLOR_6 => getPlayerColor(1, 5);
        public Brush HOMEPLAYER_COLOR_7 => getPlayerColor(1, 6);
        public Brush HOMEPLAYER_COLOR_8 => getPlayerColor(1, 7);
        public Brush HOMEPLAYER_COLOR_9 => getPlayerColor(1, 8);
        public Brush HOMEPLAYER_COLOR_P => getPlayerColor(1, 9);
        /// <summary>
        /// For the batting team, the marked batter gets nowPlayerC and every other slot, including
        /// the pitcher slot, gets playerC. For the fielding team, only the pitcher slot is
        /// highlighted with pitcherC and the lineup slots get playerC.
        /// </summary>
        private Brush getPlayerColor(int type, int num)
        {
            if (type == 0)
            {
                if (AWAY_TURN)
                {
                    if (num == 9)
                        return ColorTable[playerC];
                    return away_player[num] ? ColorTable[nowPlayerC] : ColorTable[playerC];
                }
                else
                {
                    if (num == 9)
                        return ColorTable[pitcherC];
                    return ColorTable[playerC];
                }
            }
            else
            {
                if (AWAY_TURN)
                {
                    if (num == 9)
                        return ColorTable[pitcherC];
                    return ColorTable[playerC];
                }
                else
                {
                    if (num == 9)
                        return ColorTable[playerC];
                    return home_player[num] ? ColorTable[nowPlayerC] : ColorTable[playerC];
                }
            }
        }
        public Brush[] AWAYSCORE_COLOR => getScoreColor(0);
        public Brush[] HOMESCORE_COLOR => getScoreColor(1);
        /// <summary>
        /// Builds one brush per inning for one team. When that team is batting, the last opened
        /// cell gets nowinningC; for example, away_score {0,2,1,-1,...} highlights index 2. If no
        /// cell is opened, winidx stays 0 and the first cell is highlighted. The fielding team's
        /// row is all ScoreC.
        /// </summary>
        private Brush[] getScoreColor(int type)
        {
            int winidx = 0;
            Brush[] c = new Brush[MAX_PLAY_ROUND];

            if (type == 0)
            {
                if (AWAY_TURN)
                {
                    for (int i = 0; i < away_score.Length; i++)
                    {
                        if (away_score[i] >= 0)
                            winidx = i;
                        c[i] = ColorTable[ScoreC];
                    }
                    c[winidx] = ColorTable[nowinningC];
                }
                else
                {
                    for (int i = 0; i < away_score.Length; i++)
                        c[i] = ColorTable[ScoreC];
                }
            }
            else
            {
                if (AWAY_TURN)
                {
                    for (int i = 0; i < home_score.Length; i++)
                        c[i] = ColorTable[ScoreC];
                }
                else
                {
                    for (int i = 0; i < home_score.Length; i++)
                    {
                        if (home_score[i] >= 0)
                            winidx = i;
                        c[i] = ColorTable[ScoreC];
                    }
                    c[winidx] = ColorTable[nowinningC];
                }
            }
            return c;
        }
        /// <summary>
        /// Palette that every color index refers to. The numbers stored in config and sent in
        /// Packet are positions in this array, so reordering it changes what existing configs and
        /// receivers see.
        /// </summary>
        private Brush[] ColorTable = new Brush[]
        {
            Brushes.White,  //0
            Brushes.Red,    //1
            Brushes.Yellow, //2
            Brushes.Green,  //3
            Brushes.Cyan,   //4
            Brushes.Blue,   //5
            Brushes.Pink    //6
        };
        /// <summary>
        /// Returns the index of the first marked batter. When nothing is marked it returns
        /// players.Length, which is 9 for the lineup arrays, so Packet then sends 9.
        /// </summary>
        public int playidx(bool[] players)
        {
            int idx = 0;
            for (idx = 0; idx < players.Length; idx++)
            {
                if (players[idx])
                    break;
            }
            return idx;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string SerialPort { get; set; }
        public int BaudIdx { get; set; } = 1;
        /// <summary>
        /// Twelve innings times two halves. Out_Plus and Player_Out do nothing once play_turn
        /// reaches this value, and NextTurn stops opening cells at it.
        /// </summary>
        private int max_play_turn = 24;
        /// <summary>
        /// One cell per inning. A value of -1 means blank, and values are sent to Packet truncated
        /// to a byte.
        /// </summary>
        private int[] away_score = new int[MAX_PLAY_ROUND];
        private int[] home_score = new int[MAX_PLAY_ROUND];
        /// <summary>
        /// Shared all-false lineup returned for the fielding side; it is never written.
        /// </summary>
        bool[] empty_player = new bool[9];
        /// <summary>
        /// Lineup markers, one slot per batting position. Reset marks slot 0 and the batter methods
        /// keep at most one slot true.
        /// </summary>
        private bool[] away_player = new bool[9];
        private bool[] home_player = new bool[9];
        /// <summary>
        /// The setter replaces the whole array and notifies. Writing single elements, as OpenConfig
        /// does, raises no change.
        /// </summary>
        public string[] AWAY_PLAYER_NAME
        {
            get => away_player_name;
            set
            {
                away_player_name = value;
                OnPropertyChanged("AWAY_PLAYER_NAME");
            }
        }
        public string[] HOME_PLAYER_NAME
        {
            get => home_player_name;
            set
            {
                home_player_name = value;
                OnPropertyChanged("HOME_PLAYER_NAME");
            }
        }
        private string[] away_player_name = new string[9];
        private string[] home_player_name = new string[9];

        public string AWAY_PITCHER_NAME
        {
            get => away_pitcher_name;
            set
            {
                away_pitcher_name = value;
                OnPropertyChanged("AWAY_PITCHER_NAME");
            }
        }
        public string HOME_PITCHER_NAME
        {
            get => home_pitcher_name;
            set
            {
                home_pitcher_name = value;
                OnPropertyChanged("HOME_PITCHER_NAME");
            }
        }
        private string away_pitcher_name = string.Empty;
        private string home_pitcher_name = string.Empty;

        /// <summary>
        /// Holds 273 ints and is not read or written anywhere in this class.
        /// </summary>
        private int[] resv = new int[273];

        /// <summary>
        /// Default palette indices, overridable from the config file. All of them index ColorTable
        /// and are also sent as single bytes in Packet.
        /// </summary>
        public int awayTeamC { get; set; } = 2;
        public int awayTotalScoreCountC { get; set; } = 1;
        public int awayHCountC { get; set; } = 2;
        public int awayECountC { get; set; } = 2;
        public int awayBCountC { get; set; } = 2;

        public int homeTeamC { get; set; } = 2;
        public int homeTotalScoreCountC { get; set; } = 1;
        public int homeHCountC { get; set; } = 2;
        public int homeECountC { get; set; } = 2;
        public int homeBCountC { get; set; } = 2;

        public int ScoreC { get; set; } = 2;
        public int BC { get; set; } = 3;
        public int SC { get; set; } = 2;
        public int OC { get; set; } = 1;
        public int HC { get; set; } = 2;
        public int EC { get; set; } = 2;
        public int FCC { get; set; } = 2;

        public int nowPlayerC { get; set; } = 1;
        public int playerC { get; set; } = 2;
        public int pitcherC { get; set; } = 1;
        public int attackC { get; set; } = 1;
        public int nowinningC { get; set; } = 1;


        /// <summary>
        /// Produces a fixed-width UTF-16LE field of size bytes holding at most size/2 characters,
        /// zero-padded. For example, "ABCDE" with size 8 becomes the 8 bytes of "ABCD", and null
        /// becomes 8 zero bytes.
        /// </summary>
        public byte[] GetEncodingStr(string str, int size = 8)
        {
            byte[] bytes = new byte[size];
            if (str == null)
                str = string.Empty;
            // Cutting to size/2 characters first keeps two-byte code units within the buffer;
            // Array.Copy then only needs to guard against a longer encoding.
            byte[] eb = Encoding.Unicode.GetBytes(str.Substring(0, Math.Min(str.Length, size / 2)));
            Array.Copy(eb, bytes, Math.Min(eb.Length, bytes.Length));
            return bytes;
        }
        /// <summary>
        /// Serializes the full board in a fixed order. The away block is 40 bytes: a 4-byte turn
        /// flag, a 12-byte name, 12 inning bytes, runs, hits, errors, walks, 5 colors and 3 reserve
        /// bytes. The home block is also 40 bytes. Two lineup blocks of 84 bytes each follow: a
        /// 4-byte batter index and ten 8-byte names. The count block is 20 bytes, for 268 in total.
        /// The int fields use BitConverter's machine byte order.
        /// </summary>
        public override byte[] Packet
        {
            get
            {
                List<byte> packet = new List<byte>();
                //away team
                packet.AddRange(BitConverter.GetBytes((AWAY_TURN ? 1 : 0)));
                packet.AddRange(GetEncodingStr(away_name, MAX_PLAY_ROUND));
                // Blank innings stored as -1 are sent as 0xFF after the byte cast, and runs above
                // 255 wrap.
                foreach (int i in away_score)
                    packet.Add((byte)(i));
                packet.Add((byte)(CalcRuns(away_score)));
                packet.Add((byte)(away_hit));
                packet.Add((byte)(away_error));
                packet.Add((byte)(away_4ball));
                packet.Add((byte)awayTeamC);
                packet.Add((byte)awayTotalScoreCountC);
                packet.Add((byte)awayHCountC);
                packet.Add((byte)awayECountC);
                packet.Add((byte)awayBCountC);
                packet.Add(0); //reserve
                packet.Add(0);
                packet.Add(0);

                //home team
                packet.AddRange(BitConverter.GetBytes((HOME_TURN ? 1 : 0)));
                packet.AddRange(GetEncodingStr(home_name, MAX_PLAY_ROUND));
                foreach (int i in home_score)
                    packet.Add((byte)(i));
                packet.Add((byte)(CalcRuns(home_score)));
                packet.Add((byte)(home_hit));
                packet.Add((byte)(home_error));
                packet.Add((byte)(home_4ball));
                packet.Add((byte)homeTeamC);
                packet.Add((byte)homeTotalScoreCountC);
                packet.Add((byte)homeHCountC);
                packet.Add((byte)homeECountC);
                packet.Add((byte)homeBCountC);
                packet.Add(0); //reserve
                packet.Add(0);
                packet.Add(0);

                //player
                packet.AddRange(BitConverter.GetBytes(playidx(away_player)));
                foreach (string str in away_player_name)
                    packet.AddRange(GetEncodingStr(str));
                packet.AddRange(GetEncodingStr(away_pitcher_name));

                packet.AddRange(BitConverter.GetBytes(playidx(home_player)));
                foreach (string str in home_player_name)
                    packet.AddRange(GetEncodingStr(str));
                packet.AddRange(GetEncodingStr(home_pitcher_name));

                //base ball
                packet.Add((byte)(ball_count));
                packet.Add((byte)BC);
                packet.Add((byte)(strike_count));
                packet.Add((byte)SC);
                packet.Add((byte)(out_count));
                packet.Add((byte)OC);

                // Lamp state is sampled at the moment Packet is read, so a hit lamp reads 1 only
                // within LED_SHOW_SEC of Hit.
                if (HIT_LED)
                    packet.Add(0x01);
                else
                    packet.Add(0x00);
                packet.Add((byte)HC);
                if (ERROR_LED)
                    packet.Add(0x01);
                else
                    packet.Add(0x00);
                packet.Add((byte)EC);
                if (FC_LED)
                    packet.Add(0x01);
                else
                    packet.Add(0x00);
                packet.Add((byte)FCC);

                // These six palette bytes and the two reserve bytes close the packet.
                packet.Add((byte)playerC);
                packet.Add((byte)nowPlayerC);
                packet.Add((byte)pitcherC);
                packet.Add((byte)ScoreC);
                packet.Add((byte)attackC);
                packet.Add((byte)nowinningC);

                packet.Add(0); //reserve
                packet.Add(0);

                return packet.ToArray();
            }
        }

        string configFile;
        /// <summary>
        /// Reset runs before the config is loaded, so score and lineup state start clean;
        /// OpenConfig then overwrites only names and settings. Both lamp timers start at "now",
        /// which makes HIT_LED and ERROR_LED false from the start.
        /// </summary>
        public Baseball(string config) 
        {
            Reset();
            configFile = config;
            OpenConfig();
            LED_Hit_Timer = DateTime.Now;
            LED_Error_Timer = DateTime.Now;
            thBlinkRun = true;
            // Polls every 100 ms. Once a lamp's timer has passed and its notify flag is still set,
            // it raises one change so the display turns the lamp off, then clears the flag so the
            // change is not repeated. These events are raised on this background thread, not the
            // caller's.
            thBlink = new Thread(() => {
                while (thBlinkRun)
                {
                    if (Hit_Notify && LED_Hit_Timer <= DateTime.Now)
                    {
                        OnPropertyChanged("HIT_LED");
                        Hit_Notify = false;
                    }
                    if (Error_Notify && LED_Error_Timer <= DateTime.Now)
                    {
                        OnPropertyChanged("ERROR_LED");
                        Error_Notify = false;
                    }
                    Thread.Sleep(100);
                }
            });
            thBlink.Start();
        }
        private bool thBlinkRun;
        private Thread thBlink;

        /// <summary>
        /// Clearing the flag ends the loop within about one 100 ms sleep, and Join blocks until the
        /// thread exits.
        /// </summary>
        public void Dispose()
        {
            thBlinkRun = false;
            thBlink?.Join();
        } 

        /// <summary>
        /// Reads only the keys present in the file, so missing keys keep their current values. Any
        /// exception while parsing or converting is swallowed, and fields already assigned before
        /// the failure stay assigned. Fields are written directly, so no PropertyChanged is raised;
        /// callers refresh bindings afterward.
        /// </summary>
        public void OpenConfig()
        {
            // Without a file, only the two team names get fixed defaults; everything else keeps
            // its initializer values.
            if (!File.Exists(configFile))
            {
                this.away_name = "원정팀";
                this.home_name = "홈팀";
                return;
            }
            try
            {
                JObject j = JObject.Parse(File.ReadAllText(configFile));

                //path
                if (j.ContainsKey("serial_port"))
                    this.SerialPort = j["serial_port"].Value<string>();
                //away team
                if (j.ContainsKey("away_team"))
                    this.away_name = j["away_team"].Value<string>();
                // Copies at most 9 names. Extra entries are ignored, and if fewer are given the
                // remaining slots keep their previous values.
                if (j.ContainsKey("away_player"))
                {
                    int idx = 0;
                    foreach (string pname in j["away_player"].ToObject<string[]>())
                    {
                        if (idx >= away_player_name.Length)
                            break;
                        away_player_name[idx++] = pname;
                    }
                }
                if (j.ContainsKey("away_pitcher"))
                    this.away_pitcher_name = j["away_pitcher"].Value<string>();
                //home team
                if (j.ContainsKey("home_team"))
                    this.home_name = j["home_team"].Value<string>();
                if (j.ContainsKey("home_player"))
                {
                    int idx = 0;
                    foreach (string pname in j["home_player"].ToObject<string[]>())
                    {
                        if (idx >= home_player_name.Length)
                            break;
                        home_player_name[idx++] = pname;
                    }
                }
                if (j.ContainsKey("home_pitcher"))
                    this.home_pitcher_name = j["home_pitcher"].Value<string>();
                if (j.ContainsKey("baudIdx"))
                    this.BaudIdx = j["baudIdx"].Value<int>();

                if (j.ContainsKey("awayTeam_C"))
                    this.awayTeamC = j["awayTeam_C"].Value<int>();
                if (j.ContainsKey("awayTotalScoreCount_C"))
                    this.awayTotalScoreCountC = j["awayTotalScoreCount_C"].Value<int>();
                if (j.ContainsKey("awayHCount_C"))
                    this.awayHCountC = j["awayHCount_C"].Value<int>();
                if (j.ContainsKey("awayECount_C"))
                    this.awayECountC = j["awayECount_C"].Value<int>();
                if (j.ContainsKey("awayBCount_C"))
                    this.awayBCountC = j["awayBCount_C"].Value<int>();

                if (j.ContainsKey("homeTeam_C"))
                    this.homeTeamC = j["homeTeam_C"].Value<int>();
                if (j.ContainsKey("homeTotalScoreCount_C"))
                    this.homeTotalScoreCountC = j["homeTotalScoreCount_C"].Value<int>();
                if (j.ContainsKey("homeHCount_C"))
                    this.homeHCountC = j["homeHCount_C"].Value<int>();
                if (j.ContainsKey("homeECount_C"))
                    this.homeECountC = j["homeECount_C"].Value<int>();
                if (j.ContainsKey("homeBCount_C"))
                    this.homeBCountC = j["homeBCount_C"].Value<int>();

                if (j.ContainsKey("Score_C"))
                    this.ScoreC = j["Score_C"].Value<int>();
                if (j.ContainsKey("B_C"))
                    this.BC = j["B_C"].Value<int>();
                if (j.ContainsKey("S_C"))
                    this.SC = j["S_C"].Value<int>();
                if (j.ContainsKey("O_C"))
                    this.OC = j["O_C"].Value<int>();
                if (j.ContainsKey("H_C"))
                    this.HC = j["H_C"].Value<int>();
                if (j.ContainsKey("E_C"))
                    this.EC = j["E_C"].Value<int>();
                if (j.ContainsKey("FC_C"))
                    this.FCC = j["FC_C"].Value<int>();
                if (j.ContainsKey("nowPlayer_C"))
                    this.nowPlayerC = j["nowPlayer_C"].Value<int>();
                if (j.ContainsKey("player_C"))
                    this.playerC = j["player_C"].Value<int>();
                if (j.ContainsKey("pitcher_C"))
                    this.pitcherC = j["pitcher_C"].Value<int>();
                if (j.ContainsKey("attack_C"))
                    this.attackC = j["attack_C"].Value<int>();
                if (j.ContainsKey("nowinning_C"))
                    this.nowinningC = j["nowinning_C"].Value<int>();
            } catch { }
        }
        /// <summary>
        /// Writes every configurable value under the same keys OpenConfig reads and overwrites the
        /// file completely. Score and count state is not saved.
        /// </summary>
        public void SaveConfig()
        {
            JObject j = new JObject();

            j["serial_port"] = SerialPort;
            j["baudIdx"] = BaudIdx;
            j["away_team"] = away_name;
            j["away_player"] = new JArray(away_player_name);
            j["away_pitcher"] = away_pitcher_name;
            j["home_team"] = home_name;
            j["home_player"] = new JArray(home_player_name);
            j["home_pitcher"] = home_pitcher_name;

            j["awayTeam_C"] = awayTeamC;
            j["awayTotalScoreCount_C"] = awayTotalScoreCountC;
            j["awayHCount_C"] = awayHCountC;
            j["awayECount_C"] = awayECountC;
            j["awayBCount_C"] = awayBCountC;

            j["homeTeam_C"] = homeTeamC;
            j["homeTotalScoreCount_C"] = homeTotalScoreCountC;
            j["homeHCount_C"] = homeHCountC;
            j["homeECount_C"] = homeECountC;
            j["homeBCount_C"] = homeBCountC;

            j["Score_C"] = ScoreC;
            j["B_C"] = BC;
            j["S_C"] = SC;
            j["O_C"] = OC;
            j["H_C"] = HC;
            j["E_C"] = EC;
            j["FC_C"] = FCC;
            j["nowPlayer_C"] = nowPlayerC;
            j["player_C"] = playerC;
            j["pitcher_C"] = pitcherC;
            j["attack_C"] = attackC;
            j["nowinning_C"] = nowinningC;

            File.WriteAllText(configFile, j.ToString());
        }
        /// <summary>
        /// Clears every inning cell to blank (-1), then opens only the away first inning at 0,
        /// because play_turn 0 is the away half of inning 1. Both lineups restart at slot 0, and
        /// all counters and the ball/strike/out count go to zero. Color notifications are not
        /// raised here.
        /// </summary>
        public override void Reset()
        {
            play_turn = 0;
            for (int i = 0; i < MAX_PLAY_ROUND; ++i)
            {
                away_score[i] = -1;
                OnPropertyChanged($"AWAY_SCORE_{i + 1}");
                home_score[i] = -1;
                OnPropertyChanged($"HOME_SCORE_{i + 1}");
            }
            // Away bats first, so this is the only cell Reset opens; the home first inning opens
            // when NextTurn moves to play_turn 1.
            away_score[0] = 0;
            OnPropertyChanged($"AWAY_SCORE_1"); 
            
            for (int i = 0; i < 9; ++i)
            {
                away_player[i] = false;
                home_player[i] = false;
            }
            away_player[0] = true;
            home_player[0] = true;

            home_hit = 0;
            home_error = 0;
            home_4ball = 0;
            away_hit = 0;
            away_error = 0;
            away_4ball = 0;
            ResetTurn();
            update_ballcount();
            update_info();
        }
        /// <summary>
        /// Clears balls, strikes and outs together. NextTurn and RoundChange call it whenever the
        /// half-inning changes.
        /// </summary>
        public void ResetTurn()
        {
            ball_count = 0;
            strike_count = 0;
            out_count = 0;
            update_ballcount();
        }
        /// <summary>
        /// Advances the batting team's lineup to the slot after the last marked one and wraps
        /// around. Slot 8 goes back to 0, and an unmarked lineup (idx -1) starts at 0. It raises no
        /// notification itself, so callers follow it with update_info.
        /// </summary>
        public void NextPlayer()
        {
            bool[] players = AWAY_TURN ? away_player : home_player;
            int idx = -1;
            for(int i=0; i< players.Length; i++)
            {
                if (players[i])
                    idx = i;
                players[i] = false;
            }
            players[(idx + 1) % players.Length] = true;
        }
        /// <summary>
        /// Clears the count and moves to the next half-inning. While still under max_play_turn, it
        /// opens that half's score cell at 0 so it shows as a number rather than blank. For
        /// example, play_turn 2 becomes 3 and opens HOME_SCORE_2.
        /// </summary>
        public void NextTurn()
        {
            ResetTurn();
            int next_round = (++play_turn);
            // At 24, PLAY_ROUND would be 12, past the last cell, so no cell is opened.
            if (next_round < max_play_turn)
            {
                int idx = (PLAY_ROUND);
                if (AWAY_TURN)
                {
                    away_score[idx] = 0;
                    OnPropertyChanged($"AWAY_SCORE_{idx + 1}");
                }
                else
                {
                    home_score[idx] = 0;
                    OnPropertyChanged($"HOME_SCORE_{idx + 1}");
                }
            }
        }
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Refreshes turn-dependent text and totals but not the individual inning cells, the color
        /// properties, or the count lamps; those have their own notifications.
        /// </summary>
        public void update_info()
        {
            OnPropertyChanged("AWAY_TURN");
            OnPropertyChanged("HOME_TURN");

            OnPropertyChanged("AWAY_RUNS");
            OnPropertyChanged("AWAY_HITS");
            OnPropertyChanged("AWAY_ERRORS");
            OnPropertyChanged("AWAY_4BALL");

            OnPropertyChanged("HOME_RUNS");
            OnPropertyChanged("HOME_HITS");
            OnPropertyChanged("HOME_ERRORS");
            OnPropertyChanged("HOME_4BALL");

            OnPropertyChanged("AWAY_PITCHER");
            OnPropertyChanged("AWAY_PITCHER_NAME");

            OnPropertyChanged("HOME_PITCHER");
            OnPropertyChanged("HOME_PITCHER_NAME");

            OnPropertyChanged("AWAY_PLAYER");
            OnPropertyChanged("AWAY_PLAYER_NAME");

            OnPropertyChanged("HOME_PLAYER");
            OnPropertyChanged("HOME_PLAYER_NAME");
        }
        /// <summary>
        /// Also refreshes both lamp states, so HIT_LED turns on immediately when Hit calls this.
        /// </summary>
        private void update_ballcount()
        {
            OnPropertyChanged("BALL_COUNT_1");
            OnPropertyChanged("BALL_COUNT_2");
            OnPropertyChanged("BALL_COUNT_3");
            OnPropertyChanged("STRIKE_COUNT_1");
            OnPropertyChanged("STRIKE_COUNT_2");
            OnPropertyChanged("OUT_COUNT_1");
            OnPropertyChanged("OUT_COUNT_2");
            OnPropertyChanged("HIT_LED");
            OnPropertyChanged("ERROR_LED");
        }
        /// <summary>
        /// Refreshes all fixed-slot colors and then the lineup colors. Score row colors are
        /// refreshed separately by update_scoreColor.
        /// </summary>
        public void update_color()
        {
            OnPropertyChanged("AWAYNAME_COLOR");
            OnPropertyChanged("AWAYTOTALSCORECOUNT_COLOR");
            OnPropertyChanged("AWAYHCOUNT_COLOR");
            OnPropertyChanged("AWAYECOUNT_COLOR");
            OnPropertyChanged("AWAYBCOUNT_COLOR");
            OnPropertyChanged("HOMENAME_COLOR");
            OnPropertyChanged("HOMETOTALSCORECOUNT_COLOR");
            OnPropertyChanged("HOMEHCOUNT_COLOR");
            OnPropertyChanged("HOMEECOUNT_COLOR");
            OnPropertyChanged("HOMEBCOUNT_COLOR");
            OnPropertyChanged("B_COLOR");
            OnPropertyChanged("S_COLOR");
            OnPropertyChanged("O_COLOR");
            OnPropertyChanged("H_COLOR");
            OnPropertyChanged("E_COLOR");
            OnPropertyChanged("FC_COLOR");
            OnPropertyChanged("ATTACK_COLOR");
            OnPropertyChanged("NOWPLAYER_COLOR");
            OnPropertyChanged("PITCHER_COLOR");

            update_playerColor();
        }
        public void update_playerColor()
        {
            OnPropertyChanged("AWAYPLAYER_COLOR_1");
            OnPropertyChanged("AWAYPLAYER_COLOR_2");
            OnPropertyChanged("AWAYPLAYER_COLOR_3");
            OnPropertyChanged("AWAYPLAYER_COLOR_4");
            OnPropertyChanged("AWAYPLAYER_COLOR_5");
            OnPropertyChanged("AWAYPLAYER_COLOR_6");
            OnPropertyChanged("AWAYPLAYER_COLOR_7");
            OnPropertyChanged("AWAYPLAYER_COLOR_8");
            OnPropertyChanged("AWAYPLAYER_COLOR_9");
            OnPropertyChanged("AWAYPLAYER_COLOR_P");
            OnPropertyChanged("HOMEPLAYER_COLOR_1");
            OnPropertyChanged("HOMEPLAYER_COLOR_2");
            OnPropertyChanged("HOMEPLAYER_COLOR_3");
            OnPropertyChanged("HOMEPLAYER_COLOR_4");
            OnPropertyChanged("HOMEPLAYER_COLOR_5");
            OnPropertyChanged("HOMEPLAYER_COLOR_6");
            OnPropertyChanged("HOMEPLAYER_COLOR_7");
            OnPropertyChanged("HOMEPLAYER_COLOR_8");
            OnPropertyChanged("HOMEPLAYER_COLOR_9");
            OnPropertyChanged("HOMEPLAYER_COLOR_P");
        }
        /// <summary>
        /// Needed after any turn or score change, because the highlighted cell depends on both.
        /// </summary>
        public void update_scoreColor()
        {
            OnPropertyChanged("AWAYSCORE_COLOR");
            OnPropertyChanged("HOMESCORE_COLOR");
        }
        /// <summary>
        /// Sums only opened cells. For {1,0,2,-1,...} the result is 3.
        /// </summary>
        private int CalcRuns(int[] score)
        {
            int sum = 0;
            foreach (int s in score)
                if (s >= 0)
                    sum += s;

            return sum;
        }
        /// <summary>
        /// Forces the current inning's half: the shift clears the low bit and team sets it. For
        /// example, play_turn 7 with team 0 becomes 6. team is expected to be 0 or 1, since 2 would
        /// move into the next inning. Unlike NextTurn, no score cell is opened.
        /// </summary>
        public void RoundChange(int team)
        {
            ResetTurn();            
            play_turn = ((play_turn >> 1) << 1) + team;
            update_info();
        }
        /// <summary>
        /// Marks exactly one batter for the batting team. index must be 0–8, or the array write
        /// throws.
        /// </summary>
        public void PlayerActive(int index)
        {
            if (AWAY_TURN)
            {
                for (int i = 0; i < away_player.Length; i++)
                    away_player[i] = false;
                away_player[index] = true;
                OnPropertyChanged("AWAY_PLAYER");
            }
            else
            {
                for (int i = 0; i < home_player.Length; i++)
                    home_player[i] = false;
                home_player[index] = true;
                OnPropertyChanged("HOME_PLAYER");
            }
        }
        /// <summary>
        /// Jumps to the given half-inning and opens every blank cell up to and including it, then
        /// adds one run to that half. For example, turn 3 opens away and home cells 0 and 1 if
        /// blank, then increments home_score[1].
        /// </summary>
        public void Score_Plus(int turn)
        {
            play_turn = turn;
            int round = PLAY_ROUND;
            // The loop walks half-innings in order, so even i maps to the away cell and odd i to
            // the home cell of inning i/2.
            for(int i = 0; i<= turn; i++)
            {
                int idx = (i / 2);
                if(i%2==0)
                {
                    if (away_score[idx] < 0)
                    {
                        away_score[idx] = 0;
                        OnPropertyChanged($"AWAY_SCORE_{idx+1}");
                    }
                }
                else
                {
                    if (home_score[idx] < 0)
                    {
                        home_score[idx] = 0;
                        OnPropertyChanged($"HOME_SCORE_{idx + 1}");
                    }
                }
            }

            if (AWAY_TURN)
            {
                away_score[round]++;
                OnPropertyChanged($"AWAY_SCORE_{round+1}");
                update_info();
            }
            else
            {
                home_score[(round) ]++;
                OnPropertyChanged($"HOME_SCORE_{round + 1}");
                update_info();
            }
        }
        /// <summary>
        /// Jumps to the given half-inning like Score_Plus but never opens cells. It only decrements
        /// a cell holding a positive value, so a blank -1 or 0 stays as is.
        /// </summary>
        public void Score_Minus(int turn)
        {
            play_turn = turn;
            int round = PLAY_ROUND;

            if (AWAY_TURN)
            {
                if (away_score[(round)] > 0)
                {
                    away_score[(round)]--;
                    OnPropertyChanged($"AWAY_SCORE_{round + 1}");
                    update_info();
                }                
            }
            else
            {
                if (home_score[round] > 0)
                {
                    home_score[round]--;
                    OnPropertyChanged($"HOME_SCORE_{round + 1}");
                    update_info();
                }
            }
        }
        /// <summary>
        /// The fourth ball is a walk: it clears balls and strikes, credits the batting team's walk
        /// total and advances the batter. The out count stays the same.
        /// </summary>
        public void Ball_Count_Plus()
        {
            ball_count++;
            if(ball_count>=4)
            {
                ball_count = 0;
                strike_count = 0;
                if (AWAY_TURN)
                    away_4ball++;
                else
                    home_4ball++;

                NextPlayer();
            }
            update_ballcount();
            update_info();
        }
        /// <summary>
        /// Only corrects the count: the floor is 0 and no walk is undone.
        /// </summary>
        public void Ball_Count_Minus()
        {
            if (ball_count > 0)
                ball_count--;
            update_ballcount();
        }
        /// <summary>
        /// The third strike clears the count and delegates to Out_Plus, which advances the batter
        /// and may end the half-inning.
        /// </summary>
        public void Strike_Plus()
        {
            strike_count++;
            if (strike_count >= 3)
            {
                ball_count = 0;
                strike_count = 0;
                Out_Plus();
            }
            update_ballcount();
            update_info();
        }
        /// <summary>
        /// Floor is 0. Balls and outs are untouched.
        /// </summary>
        public void Strike_Minus()
        {
            if (strike_count > 0)
                strike_count--;
            update_ballcount();
            update_info();
        }
        /// <summary>
        /// Past the last half-inning it returns without touching anything. Otherwise it clears the
        /// count and advances the batting team's lineup. This happens before any turn change, so
        /// the next batter is kept for that team's next half.
        /// </summary>
        public void Out_Plus()
        {
            if (play_turn >= max_play_turn)
                return;

            ball_count = 0;
            strike_count = 0;
            NextPlayer();

            // On the third out, NextTurn resets all three counts and flips to the other team.
            if ((++out_count) >= 3)
                NextTurn();

            update_ballcount();
            update_info();
        }
        /// <summary>
        /// Records an out without resetting balls and strikes and without advancing the batter, and
        /// ends the half-inning on the third out.
        /// </summary>
        public void Player_Out()
        {
            if (play_turn >= max_play_turn)
                return;
            
            if ((++out_count) >= 3)
            {
                NextTurn();
            }

            update_ballcount();
            update_info();
        }
        /// <summary>
        /// Undoing an out also clears balls and strikes, because the count belonged to the batter
        /// before the correction.
        /// </summary>
        public void Out_Minus()
        {
            ball_count = 0;
            strike_count = 0;
            if (out_count > 0)
                out_count--;
            update_ballcount();
        }
        /// <summary>
        /// Manual walk adjustment. 0 selects away and any other value selects home, independent of
        /// whose turn it is.
        /// </summary>
        public void Ball_Plus(int away)
        {
            if(away==0) //away
            {
                away_4ball++;
            }
            else //home
            {
                home_4ball++;
            }
            update_info();
        }
        /// <summary>
        /// Floor is 0. 0 selects away and any other value selects home.
        /// </summary>
        public void Ball_Minus(int away)
        {
            if (away == 0) //away
            {
                if (away_4ball>0)
                    away_4ball--;
            }
            else //home
            {
                if (home_4ball > 0)
                    home_4ball--;
            }
            update_info();
        }
        private bool Hit_Notify;
        private DateTime LED_Hit_Timer;
        /// <summary>
        /// Lights the hit lamp for LED_SHOW_SEC, clears the count, advances the batter and credits
        /// the hit to the batting team. The blink thread later turns the lamp off through
        /// Hit_Notify.
        /// </summary>
        public void Hit()
        {
            LED_Hit_Timer = DateTime.Now + TimeSpan.FromSeconds(LED_SHOW_SEC);
            Hit_Notify = true;
            ball_count = 0;
            strike_count = 0;
            NextPlayer();
            update_ballcount();
            if (AWAY_TURN)
            {
                away_hit++;
            }
            else
            {
                home_hit++;
            }
            update_info();
        }
        /// <summary>
        /// Manual correction. 0 selects away and any other value selects home, regardless of the
        /// current turn.
        /// </summary>
        public void Hit_Plus(int away)
        {
            if (away == 0) // away team
            {
                away_hit++;
            }
            else // home team
            {
                home_hit++;
            }
            update_info();
        }
        /// <summary>
        /// Floor is 0 for each team.
        /// </summary>
        public void Hit_Minus(int away)
        {
            if (away == 0) // away team
            {
                if (away_hit > 0)
                    away_hit--;
            }
            else // home team
            {
                if (home_hit > 0)
                    home_hit--;
            }
            update_info();
        }
        bool Error_Notify;
        private DateTime LED_Error_Timer;
        /// <summary>
        /// Lights the error lamp and charges the error to the fielding team: the home team while
        /// away bats, and the away team while home bats. Count and batter stay the same.
        /// </summary>
        public void Error()
        {
            LED_Error_Timer = DateTime.Now + TimeSpan.FromSeconds(LED_SHOW_SEC);
            Error_Notify = true;
            update_ballcount();
            if (AWAY_TURN) //away team error
            {
                home_error++;
            }
            else //home team error
            {
                away_error++;
            }
            update_info();
        }
        /// <summary>
        /// Manual correction that names the charged team directly, unlike Error, which infers it
        /// from the turn.
        /// </summary>
        public void Error_Plus(int away)
        {
            if (away == 0) // away team error
            {
                away_error++;
            }
            else // home team error
            {
                home_error++;
            }
            update_info();
        }        
        /// <summary>
        /// Floor is 0. 0 selects away and any other value selects home.
        /// </summary>
        public void Error_Minus(int away)
        {
            if (away == 0) // away team
            {
                if (away_error > 0)
                    away_error--;
            }
            else // home team
            {
                if (home_error > 0)
                    home_error--;
            }
            update_info();
        }
    }
}
