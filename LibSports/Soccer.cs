/*
 * Holds the state of a two-team soccer scoreboard (competition and team names, per-period scores
 * and per-item color choices) and exposes it to WPF bindings through INotifyPropertyChanged. The
 * constructor loads the names, serial port and baud index from a JSON file, and SaveConfig writes
 * them back. ScorePlus and ScoreMinus change one score field, then raise change events for its
 * display string and the team total, whose getters derive their values from the raw fields. Packet
 * packs everything into a fixed 88-byte frame of UTF-16 text blocks, 16-bit color indices and
 * single-byte scores. A score of -1 means unset: it shows as empty text and counts as zero in
 * totals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using Newtonsoft.Json.Linq;

namespace LibSports
{
    public class Soccer : INotifyPropertyChanged
    {
        /// <summary>
        /// Score fields use -1 for no score yet; the display getters turn -1 into empty text, and
        /// the totals count any negative value as 0.
        /// </summary>
        public int homeFirstScore = -1;
        public int awayFirstScore = -1;

        public int homeSecondScore = -1;
        public int awaySecondScore = -1;

        /// <summary>
        /// These are the two extra-time halves; ScorePlus and ScoreMinus fold them into
        /// homeExtraScore/awayExtraScore, which is the value that is displayed and totaled.
        /// </summary>
        public int homeExtraFScore = -1;
        public int awayExtraFScore = -1;

        public int homeExtraSScore = -1;
        public int awayExtraSScore = -1;

        /// <summary>
        /// This is the combined extra-time score, kept as the sum of both halves with unset halves
        /// counted as 0, e.g. halves -1 and 2 give 2.
        /// </summary>
        public int homeExtraScore = -1;
        public int awayExtraScore = -1;

        /// <summary>
        /// It is sent as a single byte near the end of Packet; -1 becomes 255 under the default
        /// unchecked conversion.
        /// </summary>
        public int nowGround = -1;

        /// <summary>
        /// This value is saved under the baudIdx key and stays 1 when the config file lacks that
        /// key.
        /// </summary>
        public int BaudIdx {get;set;} = 1;

        /// <summary>
        /// Every *_COLOR brush getter indexes this seven-entry table, so each color index must stay
        /// within 0 to 6 or the getter throws IndexOutOfRangeException.
        /// </summary>
        Brush[] ColorTable = {
            Brushes.White,Brushes.Red,Brushes.Yellow,Brushes.Green,Brushes.Cyan,Brushes.Blue,Brushes.Pink
        };

        /// <summary>
        /// These are the backing fields for the *_NAME properties; SaveConfig and Packet read them
        /// directly, so they may be null if the config load failed.
        /// </summary>
        string className;
        string homeName;
        string awayName;

        /// <summary>
        /// The defaults are table positions, e.g. 2 selects Yellow for the competition name and 3
        /// selects Green for the period labels.
        /// </summary>
        public int classNameColorIdx = 2;
        public int homeNameColorIdx = 0;
        public int awayNameColorIdx = 0;

        public int timeColorIdx = 1;
        public int homeTColorIdx = 1;
        public int awayTColorIdx = 1;

        public int firstColorIdx = 3;
        public int secondColorIdx = 3;
        public int extraColorIdx = 3;

        public int homeFColorIdx = 0;
        public int homeSColorIdx = 0;
        public int homeEColorIdx = 0;

        public int awayFColorIdx = 0;
        public int awaySColorIdx = 0;
        public int awayEColorIdx = 0;


        /// <summary>
        /// Both the constructor (reading) and SaveConfig (writing) use this path; the parameterless
        /// constructor leaves it null.
        /// </summary>
        string configFile;

        public Soccer() { }
        /// <summary>
        /// Without a file, placeholder names are set and SerialPort stays null. With a file, each
        /// key that is present overrides its property through the setter, and no handlers can be
        /// attached yet, so nothing is notified.
        /// </summary>
        public Soccer(string config)
        {
            configFile = config;
            if (!File.Exists(config))
            {
                HOME_NAME = "홈팀";
                AWAY_NAME = "원정팀";
                CLASS_NAME = "대회명입력";
            }
            else
            {
                try {
                    JObject jsonData = JObject.Parse(File.ReadAllText(configFile));
                    if (jsonData.ContainsKey("serial_port")) SerialPort = jsonData["serial_port"].Value<string>();
                    if (jsonData.ContainsKey("class_name")) CLASS_NAME = jsonData["class_name"].Value<string>();
                    if (jsonData.ContainsKey("home_name")) HOME_NAME = jsonData["home_name"].Value<string>();
                    if (jsonData.ContainsKey("away_name")) AWAY_NAME = jsonData["away_name"].Value<string>();
                    if (jsonData.ContainsKey("baudIdx"))   BaudIdx = jsonData["baudIdx"].Value<int>();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Overwrites the whole file with the five persisted keys only; color indices and scores
        /// are not stored. It needs the instance built with the path constructor, because
        /// File.WriteAllText throws on a null path.
        /// </summary>
        public void SaveConfig()
        {
            JObject o = new JObject();
            o["serial_port"] = this.SerialPort;
            o["class_name"] = this.className;
            o["home_name"] = this.homeName;
            o["away_name"] = this.awayName;
            o["baudIdx"] = this.BaudIdx;
            File.WriteAllText(configFile, o.ToString());
        }

        /// <summary>
        /// Each color setter stores the index and raises the event under the matching Brush
        /// property name (here CLASS_COLOR), so bindings to the brush refresh while bindings to
        /// this int property get no notification.
        /// </summary>
        public int ClassNameColor
        {
            get { return classNameColorIdx; }
            set
            {
                classNameColorIdx = value;
                OnPropertyChanged("CLASS_COLOR");
            }
        }

        public int HomeNameColor
        {
            get { return homeNameColorIdx; }
            set
            {
                homeNameColorIdx = value;
                OnPropertyChanged("HOME_COLOR");
            }
        }

        public int AwayNameColor
        {
            get { return awayNameColorIdx; }
            set
            {
                awayNameColorIdx = value;
                OnPropertyChanged("AWAY_COLOR");
            }
        }

        public int TimeColor
        {
            get { return timeColorIdx; }
            set 
            {
                timeColorIdx = value;
                OnPropertyChanged("TIME_COLOR");
            }
        }

        public int HomeTColor
        {
            get { return homeTColorIdx; }
            set 
            {
                homeTColorIdx = value;
                OnPropertyChanged("HOMETOTAL_COLOR");
            }
        }

        public int AwayTColor
        {
            get { return awayTColorIdx; }
            set 
            {
                awayTColorIdx = value;
                OnPropertyChanged("AWAYTOTAL_COLOR");
            }
        }

        public int FirstColor
        {
            get { return firstColorIdx; }
            set 
            {
                firstColorIdx = value;
                OnPropertyChanged("FIRST_COLOR");
            }
        }
        public int SecondColor
        {
            get { return secondColorIdx; }
            set 
            {
                secondColorIdx = value;
                OnPropertyChanged("SECOND_COLOR");
            }
        }
        public int ExtraColor
        {
            get { return extraColorIdx; }
            set 
            {
                extraColorIdx = value;
                OnPropertyChanged("EXTRA_COLOR");
            }
        }

        public int HomeFColor
        {
            get { return homeFColorIdx; }
            set 
            {
                homeFColorIdx = value;
                OnPropertyChanged("HOMEF_COLOR");
            }
        }
        public int HomeSColor
        {
            get { return homeSColorIdx; }
            set 
            {
                homeSColorIdx = value;
                OnPropertyChanged("HOMES_COLOR");
            }
        }
        public int HomeEColor
        {
            get { return homeEColorIdx; }
            set 
            {
                homeEColorIdx = value;
                OnPropertyChanged("HOMEE_COLOR");
            }
        }

        public int AwayFColor
        {
            get { return awayFColorIdx; }
            set 
            {
                awayFColorIdx = value;
                OnPropertyChanged("AWAYF_COLOR");
            }
        }
        public int AwaySColor
        {
            get { return awaySColorIdx; }
            set 
            {
                awaySColorIdx = value;
                OnPropertyChanged("AWAYS_COLOR");
            }
        }
        public int AwayEColor
        {
            get { return awayEColorIdx; }
            set 
            {
                awayEColorIdx = value;
                OnPropertyChanged("AWAYE_COLOR");
            }
        }

        /// <summary>
        /// Each brush is looked up from its index on every read, so it reflects the latest setter
        /// value when the change event prompts a re-read.
        /// </summary>
        public Brush CLASS_COLOR { get { return ColorTable[classNameColorIdx]; } }
        public Brush HOME_COLOR { get { return ColorTable[homeNameColorIdx]; } }
        public Brush AWAY_COLOR { get { return ColorTable[awayNameColorIdx]; } }

        public Brush TIME_COLOR { get { return ColorTable[timeColorIdx]; } }
        public Brush HOMETOTAL_COLOR { get { return ColorTable[homeTColorIdx]; } }
        public Brush AWAYTOTAL_COLOR { get { return ColorTable[awayTColorIdx]; } }

        public Brush FIRST_COLOR { get { return ColorTable[firstColorIdx]; } }
        public Brush SECOND_COLOR { get { return ColorTable[secondColorIdx]; } }
        public Brush EXTRA_COLOR { get { return ColorTable[extraColorIdx]; } }

        public Brush HOMEF_COLOR { get { return ColorTable[homeFColorIdx]; } }
        public Brush HOMES_COLOR { get { return ColorTable[homeSColorIdx]; } }
        public Brush HOMEE_COLOR { get { return ColorTable[homeEColorIdx]; } }

        public Brush AWAYF_COLOR { get { return ColorTable[awayFColorIdx]; } }
        public Brush AWAYS_COLOR { get { return ColorTable[awaySColorIdx]; } }
        public Brush AWAYE_COLOR { get { return ColorTable[awayEColorIdx]; } }

        /// <summary>
        /// Any length is stored, but Packet keeps only the first five characters.
        /// </summary>
        public string CLASS_NAME
        {
            get { return className; }
            set
            {
                className = value;
                OnPropertyChanged("CLASS_NAME");
            }
        }
        public string HOME_NAME
        {
            get { return homeName; }
            set 
            { 
                homeName = value;
                OnPropertyChanged("HOME_NAME");
            }
        }
        public string AWAY_NAME
        {
            get { return awayName; }
            set 
            { 
                awayName = value;
                OnPropertyChanged("AWAY_NAME");
            }
        }

        /// <summary>
        /// For example, homeFirstScore 2 gives "2" and -1 gives empty text, while 0 shows as "0".
        /// </summary>
        public string HOME_FIRSTSCORE { get { return homeFirstScore == -1 ? string.Empty : $"{homeFirstScore}"; } }
        public string AWAY_FIRSTSCORE { get { return awayFirstScore == -1 ? string.Empty : $"{awayFirstScore}"; } }

        public string HOME_SECONDSCORE { get { return homeSecondScore == -1 ? string.Empty : $"{homeSecondScore}"; } }
        public string AWAY_SECONDSCORE { get { return awaySecondScore == -1 ? string.Empty : $"{awaySecondScore}"; } }

        public string HOME_EXTRASCORE { get { return homeExtraScore == -1 ? string.Empty : $"{homeExtraScore}"; } }
        public string AWAY_EXTRASCORE { get { return awayExtraScore == -1 ? string.Empty : $"{awayExtraScore}"; } }
        
        /// <summary>
        /// Negative parts count as 0, e.g. first 2, second -1 and extra 1 give a total of 3; the
        /// extra-time halves enter only through homeExtraScore.
        /// </summary>
        public int HOME_TOTAL { get { return (homeFirstScore < 0 ? 0 :homeFirstScore) + (homeSecondScore < 0 ? 0 : homeSecondScore) + (homeExtraScore < 0 ? 0 : homeExtraScore); } }
        public int AWAY_TOTAL { get { return (awayFirstScore < 0 ? 0 :awayFirstScore) + (awaySecondScore < 0 ? 0 : awaySecondScore) + (awayExtraScore < 0 ? 0 : awayExtraScore); } }
        
        /// <summary>
        /// The null-conditional call makes raising safe when no handler is attached.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// This is only stored and persisted by this class, under the serial_port key.
        /// </summary>
        public string SerialPort { get; set; }
        /// <summary>
        /// Builds the frame in a fixed order that the receiver must match, and timeV is truncated
        /// to five characters like the names.
        /// </summary>
        public byte[] Packet(string timeV)
        {
            // A null or empty time is replaced with 00:00, so the time block is never all zero
            // bytes.
            if (string.IsNullOrEmpty(timeV))
            {
                timeV = "00:00";
            }
            List<byte> results = new List<byte>();
            // Each text block is 10 bytes followed by a 2-byte color index in machine byte order
            // from BitConverter, which is little-endian on common hardware.
            results.AddRange(GetEncodingStr(className));
            results.AddRange(BitConverter.GetBytes((Int16)classNameColorIdx));
            results.AddRange(GetEncodingStr(timeV));
            results.AddRange(BitConverter.GetBytes((Int16)timeColorIdx));

            results.AddRange(GetEncodingStr(homeName));
            results.AddRange(BitConverter.GetBytes((Int16)homeNameColorIdx));

            // Scores use plain byte casts: -1 becomes 255 and values above 255 wrap, e.g. 256
            // becomes 0, under the default unchecked context.
            results.Add((byte)homeFirstScore);
            results.Add((byte)homeFColorIdx);
            results.Add((byte)homeSecondScore);
            results.Add((byte)homeSColorIdx);
            // Both extra-time halves and the combined extra score are each paired with the same
            // extra color index.
            results.Add((byte)homeExtraFScore);
            results.Add((byte)homeEColorIdx);
            results.Add((byte)homeExtraSScore);
            results.Add((byte)homeEColorIdx);
            // The total is recomputed from the fields at packing time, with unset parts counted as
            // 0.
            results.Add((byte)HOME_TOTAL);
            results.Add((byte)homeTColorIdx);
            results.Add((byte)homeExtraScore);
            results.Add((byte)homeEColorIdx);
            
            // The away block mirrors the home block byte for byte, so both are 12 bytes of name
            // and color plus 12 bytes of scores.
            results.AddRange(GetEncodingStr(awayName));
            results.AddRange(BitConverter.GetBytes((Int16)awayNameColorIdx));

            results.Add((byte)awayFirstScore);
            results.Add((byte)awayFColorIdx);
            results.Add((byte)awaySecondScore);
            results.Add((byte)awaySColorIdx);
            results.Add((byte)awayExtraFScore);
            results.Add((byte)awayEColorIdx);
            results.Add((byte)awayExtraSScore);
            results.Add((byte)awayEColorIdx);
            results.Add((byte)AWAY_TOTAL);
            results.Add((byte)awayTColorIdx);
            results.Add((byte)awayExtraScore);
            results.Add((byte)awayEColorIdx);

            // Then come 12 bytes of the current clock time, the ground byte and three period color
            // bytes, giving 7 × 12 + 4 = 88 bytes in total.
            results.AddRange(GetTime());
            results.Add((byte)nowGround);
            results.Add((byte)FirstColor);
            results.Add((byte)SecondColor);
            results.Add((byte)ExtraColor);

            return results.ToArray();
        }

        /// <summary>
        /// Changes no field; it only raises change events for all six score strings and both
        /// totals, so bindings re-read the current values, e.g. after Score_Reset, which sets
        /// fields without notifying.
        /// </summary>
        public void ScoreReset()
        {
            OnPropertyChanged("HOME_FIRSTSCORE");
            OnPropertyChanged("AWAY_FIRSTSCORE");

            OnPropertyChanged("HOME_SECONDSCORE");
            OnPropertyChanged("AWAY_SECONDSCORE");

            OnPropertyChanged("HOME_EXTRASCORE");
            OnPropertyChanged("AWAY_EXTRASCORE");

            OnPropertyChanged("HOME_TOTAL");
            OnPropertyChanged("AWAY_TOTAL");
        }
     

        /// <summary>
        /// hh:mm is five characters on the 12-hour clock, giving 10 UTF-16 bytes, so the last two
        /// of the 12 bytes stay zero.
        /// </summary>
        byte[] GetTime() 
        {
            byte[] results = new byte[12];
            byte[] tmp = System.Text.Encoding.Unicode.GetBytes(DateTime.Now.ToString("hh:mm"));
            Array.Copy(tmp, results, Math.Min(tmp.Length, results.Length));
            return results;
        }

        /// <summary>
        /// Produces a fixed 10-byte block: at most five UTF-16 code units at two bytes each,
        /// zero-padded, with null treated as empty.
        /// </summary>
        public byte[] GetEncodingStr(string str)
        {
            byte[] results = new byte[10];
            if(str == null) str = string.Empty;
            // For example, "ABCDEFG" keeps "ABCDE" for 10 bytes, while "AB" gives 4 bytes followed
            // by 6 zeros.
            var token = str.Substring(0, Math.Min(str.Length, 5));
            byte[] tmp = System.Text.Encoding.Unicode.GetBytes(token);
            Array.Copy(tmp, results, Math.Min(tmp.Length, results.Length));
            return results;
        }

        /// <summary>
        /// Raises the same eight events as ScoreReset and changes no field either.
        /// </summary>
        public void Score_Up() 
        {
            OnPropertyChanged("HOME_FIRSTSCORE");
            OnPropertyChanged("AWAY_FIRSTSCORE");
            
            OnPropertyChanged("HOME_SECONDSCORE");
            OnPropertyChanged("AWAY_SECONDSCORE");
            
            OnPropertyChanged("HOME_EXTRASCORE");
            OnPropertyChanged("AWAY_EXTRASCORE");
            
            OnPropertyChanged("HOME_TOTAL");
            OnPropertyChanged("AWAY_TOTAL");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Codes 1 to 6 and 8 to 9 select a team and period (odd home, even away up to 6, then 8
        /// home and 9 away for the second extra half); 7 and any other value do nothing.
        /// </summary>
        public void ScorePlus(int v)
        {
            switch(v)
            {
                case 1:
                    // Incrementing an unset -1 gives 0, so the first press shows "0" rather than
                    // "1".
                    homeFirstScore++;
                    OnPropertyChanged("HOME_FIRSTSCORE");
                    OnPropertyChanged("HOME_TOTAL");
                    break;
                case 2:
                    awayFirstScore++;
                    OnPropertyChanged("AWAY_FIRSTSCORE");
                    OnPropertyChanged("AWAY_TOTAL");
                    break;
                case 3:                    
                    homeSecondScore++;
                    OnPropertyChanged("HOME_SECONDSCORE");
                    OnPropertyChanged("HOME_TOTAL");
                    break;
                case 4:
                    awaySecondScore++;
                    OnPropertyChanged("AWAY_SECONDSCORE");
                    OnPropertyChanged("AWAY_TOTAL");
                    break;
                case 5:                
                    homeExtraFScore++;
                    // The combined value is rebuilt from both halves, e.g. halves -1→0 and 1 give
                    // 1, so a first press on an unset half still yields a valid sum.
                    homeExtraScore = Math.Max(homeExtraFScore, 0) + Math.Max(homeExtraSScore, 0);
                    OnPropertyChanged("HOME_EXTRASCORE");
                    OnPropertyChanged("HOME_TOTAL");
                    break;
                case 6:                
                    awayExtraFScore++;
                    awayExtraScore = Math.Max(awayExtraFScore, 0) + Math.Max(awayExtraSScore, 0);
                    OnPropertyChanged("AWAY_EXTRASCORE");
                    OnPropertyChanged("AWAY_TOTAL");
                    break;
                case 8:
                    homeExtraSScore++;
                    homeExtraScore = Math.Max(homeExtraFScore, 0) + Math.Max(homeExtraSScore, 0);
                    OnPropertyChanged("HOME_EXTRASCORE");
                    OnPropertyChanged("HOME_TOTAL");
                    break;
                case 9:
                    awayExtraSScore++;
                    awayExtraScore = Math.Max(awayExtraFScore, 0) + Math.Max(awayExtraSScore, 0);
                    OnPropertyChanged("AWAY_EXTRASCORE");
                    OnPropertyChanged("AWAY_TOTAL");
                    break;

            }
        }

        /// <summary>
        /// First-half scores restart at 0 (shown as "0") and all others return to unset -1 (shown
        /// blank); no events are raised, so call ScoreReset or Score_Up afterwards to refresh
        /// bindings.
        /// </summary>
        public void Score_Reset()
        {
            homeFirstScore = 0;
            awayFirstScore = 0;
            homeSecondScore = -1;
            awaySecondScore = -1;
            homeExtraFScore = -1;
            awayExtraFScore = -1;
            homeExtraSScore = -1;
            awayExtraSScore = -1;
            homeExtraScore = -1;
            awayExtraScore = -1;
        }

        /// <summary>
        /// Uses the same codes as ScorePlus; codes 1 to 4 have no lower bound, and only -1 is shown
        /// as empty text, while totals treat any negative value as 0.
        /// </summary>
        public void ScoreMinus(int v)
        {
            switch(v)
            {
                case 1:
                    homeFirstScore--;
                    OnPropertyChanged("HOME_FIRSTSCORE");
                    OnPropertyChanged("HOME_TOTAL");
                    break;
                case 2:
                    awayFirstScore--;
                    OnPropertyChanged("AWAY_FIRSTSCORE");
                    OnPropertyChanged("AWAY_TOTAL");
                    break;
                case 3:                    
                    homeSecondScore--;
                    OnPropertyChanged("HOME_SECONDSCORE");
                    OnPropertyChanged("HOME_TOTAL");
                    break;
                case 4:
                    awaySecondScore--;
                    OnPropertyChanged("AWAY_SECONDSCORE");
                    OnPropertyChanged("AWAY_TOTAL");
                    break;
                case 5:                
                    // The combined score is decremented directly rather than rebuilt, e.g. halves
                    // 1 and 2 with a combined 3 become 0, 2 and 2.
                    homeExtraFScore--;
                    homeExtraScore--;
                    OnPropertyChanged("HOME_EXTRASCORE");
                    OnPropertyChanged("HOME_TOTAL");
                    break;
                case 6:                
                    awayExtraFScore--;
                    awayExtraScore--;
                    OnPropertyChanged("AWAY_EXTRASCORE");
                    OnPropertyChanged("AWAY_TOTAL");
                    break;
                case 8:
                    // The second extra half stops at 0, so at 0 or -1 it is unchanged, and the
                    // combined score is then rebuilt from both halves.
                    if (homeExtraSScore > 0) homeExtraSScore--;
                    homeExtraScore = Math.Max(homeExtraFScore, 0) + Math.Max(homeExtraSScore, 0);
                    OnPropertyChanged("HOME_EXTRASCORE");
                    OnPropertyChanged("HOME_TOTAL");
                    break;
                case 9:
                    if (awayExtraSScore > 0) awayExtraSScore--;
                    awayExtraScore = Math.Max(awayExtraFScore, 0) + Math.Max(awayExtraSScore, 0);
                    OnPropertyChanged("AWAY_EXTRASCORE");
                    OnPropertyChanged("AWAY_TOTAL");
                    break;

            }
        }
    }
}
