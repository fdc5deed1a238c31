/*
 * Keeps monthly usage counters in per-machine isolated storage, one JSON file per month named
 * after the month and year, each file holding a list of counters identified by a name string and a
 * group string. Increment calls first check the name/group pair against an in-memory mapping
 * table. Then, under one lock, they create the current month's file if it is absent, load it, find
 * or add the counter, bump it and write the whole list back. The mapping table is built lazily on
 * first use and also picks the group when a caller passes only a counter. Readers can load one
 * month's file, filter it by group, or enumerate every stored month, and a separate helper turns
 * date-format strings into counter members.
 */
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;

namespace DataObjects
{
	/// <summary>
	/// All state is static, so the lock, the lazily built mapping list and the logger are shared by
	/// every caller in the process.
	/// </summary>
	public class CountersManager
	{
		#region Counter MGM

		/// <summary>
		/// The logger is named after the declaring type, which is resolved through reflection when
		/// the static field initializes. It records rejected increments and date-format parse
		/// errors.
		/// </summary>
		public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		///  counter paramater is the Counter enum containing the counter tobe incremented
		/// this method is locked in order to prevent reading while writing.
		/// </summary>
		/// <param name="counterName"></param>
		public static void IncrementCounter(eCounters counterName, eCountersGroups group)
		{
			// This check runs before the lock is taken and also triggers the lazy build of the
			// mapping table on the first call, so an unmapped pair never touches the file. For
			// example, (Metro, Change) passes, while (Flag, Timeline) is only logged.
			if (!IsCounterNameGroupPairValid(counterName, group))
			{
				// Nothing is written for an unknown pair; this warning is the only trace of the
				// call.
				Logger.WarnFormat("Invalid Counter Pair '{0}' value '{1}'", counterName.ToString(), group.ToString());
				return;
			}

			// The existence check, create, read, increment and save run as one unit. This stops
			// two threads in this process from reading the same value and losing an increment; the
			// lock covers threads of this process only.
			lock (SyncRoot)
			{
				// The month and year come from the clock, and the file for the current month is
				// created on the first increment of that month, so each month starts counting
				// afresh.
				if (!CountersFileExists(DateTime.Now.Month, DateTime.Now.Year))
				{
					// Writes a fresh document to the current month's path so that
					// GetCountersForMonth and SaveCountersFile, which both open with
					// FileMode.Open, find a file.
					InitCountersFile();
				}

				// init and read current file
				CountersDocument currentMonthCountersDocument = GetCountersForMonth(DateTime.Now.Month, DateTime.Now.Year);
				// Returns the stored counter, or appends a new one with value zero to the loaded
				// list, so the first increment of a counter yields 1.
				Counter currentCounter = GetCounterFromDocument(counterName, group, currentMonthCountersDocument);
				// The value changes only in memory here; nothing is persisted until the save
				// below.
				currentCounter.Value++;

				// Writes the whole list back over the month's file, including any counter appended
				// above.
				SaveCountersFile(currentMonthCountersDocument, DateTime.Now.Month, DateTime.Now.Year);
			}
		}

		/// <summary>
		///  Increments the counter in the group the counter mappings pair it with.
		/// </summary>
		public static void IncrementCounter(eCounters counterName)
		{
			// This is the same lazy build as in IsCounterNameGroupPairValid; the flag is set only
			// after FillCounterMappings returns.
			if (!isMappingLoaded)
			{
				FillCounterMappings();
				isMappingLoaded = true;
			}

			// Takes the first mapping for the counter in list order, so a counter listed in
			// several groups is always credited to the earliest one. Metro goes to NewTimeLine
			// rather than Change, Show to Timeline rather than the date-format groups, Left to
			// TaskTextPosition rather than TaskDatePosition, and every date format to
			// MilestoneDateFormat rather than TaskDateFormat. Counting in a later group needs the
			// overload that takes the group.
			var pair = _countersMappings.FirstOrDefault(i => i.counter == counterName);
			// A counter with no mapping at all is logged and not counted; no group is guessed.
			if (pair == null)
			{
				Logger.WarnFormat("No counter group mapped for counter '{0}'", counterName.ToString());
				return;
			}

			// The pair came from the mapping table, so the validation in the two-argument overload
			// passes.
			IncrementCounter(counterName, pair.group);
		}

		/// <summary>
		/// This overload skips the mapping table. Any non-blank name is accepted under any group,
		/// and the name is stored exactly as passed.
		/// </summary>
		public static void IncrementCounter(string counterName, eCountersGroups group)
		{
			// Null, empty or whitespace names are logged and dropped; calling ToString on the
			// group is fine here because the group is an enum value.
			if (string.IsNullOrWhiteSpace(counterName))
			{
				Logger.WarnFormat("Invalid Counter Pair '{0}' value '{1}'", counterName, group.ToString());
				return;
			}

			// Same locked sequence as the enum overload. Both overloads share SyncRoot, so string
			// and enum increments of the same counter cannot interleave.
			lock (SyncRoot)
			{
				if (!CountersFileExists(DateTime.Now.Month, DateTime.Now.Year))
				{
					InitCountersFile();
				}

				// init and read current file
				CountersDocument currentMonthCountersDocument = GetCountersForMonth(DateTime.Now.Month, DateTime.Now.Year);
				// Looks up by the raw string, so a name equal to an enum member's text, such as
				// "Metro", updates the same stored entry the enum overload uses.
				Counter currentCounter = GetCounterFromDocument(counterName, group, currentMonthCountersDocument);
				currentCounter.Value++;

				SaveCountersFile(currentMonthCountersDocument, DateTime.Now.Month, DateTime.Now.Year);
			}
		}

		/// <summary>
		/// Reads one month's file and turns its JSON array into a document. Precondition: the
		/// month's file exists, since FileMode.Open throws otherwise; CountersFileExists tests for
		/// it.
		/// </summary>
		public static CountersDocument GetCountersForMonth(int month, int year)
            {
                string counterFilePath = GetCountersFilePath(month, year);
                // Machine | Assembly scope, without the User flag, keys the store to the machine
                // and this assembly, so every user of the machine reads and writes the same
                // counter files.
                using (IsolatedStorageFile fileStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Machine | IsolatedStorageScope.Assembly, null, null))
                using (var isoStream = new IsolatedStorageFileStream(counterFilePath, FileMode.Open, fileStore))
                using (var reader = new StreamReader(isoStream))
                {
                    string jsonContent = reader.ReadToEnd();
                    // The whole stream is read before deserializing because the file holds only
                    // the serialized list and nothing else.
                    CountersDocument countersDocument = LoadFromJsonSerialization(jsonContent);
                    isoStream.Close();
                    return countersDocument;
                }
            }

		/// <summary>
		/// A linear search that matches both the name and the group as strings, so the same counter
		/// name under two groups is two separate entries. A miss is not an error: a new entry with
		/// value zero is appended to the passed document and returned. That changes only the
		/// in-memory document until a caller saves it.
		/// </summary>
		public static Counter GetCounterFromDocument(eCounters counter, eCountersGroups group, CountersDocument countersDocument)
		{
			foreach (Counter cnt in countersDocument.Counters)
			{
				// Compares against the enum's ToString text, which is what gets stored. Renaming
				// an eCounters or eCountersGroups member therefore leaves existing stored entries
				// unmatched and starts a new entry at zero.
				if (cnt.Name == counter.ToString() && cnt.Group == group.ToString())
				{
					return cnt;
				}
			}

			// if we got here this means that we dont have the counter with that name, create a new one in the doc and return it for value setting.
			Counter nCounter = new Counter();
			nCounter.Name = counter.ToString();
			nCounter.Group = group.ToString();
			nCounter.Value = 0;

			countersDocument.Counters.Add(nCounter);

			return nCounter;
		}

		/// <summary>
		/// String-named twin of the lookup above. The match is ordinal and case-sensitive, so
		/// "metro" and "Metro" are kept as different counters.
		/// </summary>
		public static Counter GetCounterFromDocument(string counter, eCountersGroups group, CountersDocument countersDocument)
		{
			foreach (Counter cnt in countersDocument.Counters)
			{
				if (cnt.Name == counter && cnt.Group == group.ToString())
				{
					return cnt;
				}
			}

			// if we got here this means that we dont have the counter with that name, create a new one in the doc and return it for value setting.
			Counter nCounter = new Counter();
			nCounter.Name = counter;
			nCounter.Group = group.ToString();
			nCounter.Value = 0;

			countersDocument.Counters.Add(nCounter);

			return nCounter;
		}

		#region Dump-File-MGMT

		/// <summary>
		/// Reports whether the month's file is present in the store, without opening it.
		/// </summary>
		public static bool CountersFileExists(int month, int year)
		{
			string counterFilePath = GetCountersFilePath(month, year);
			using (IsolatedStorageFile fileStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Machine | IsolatedStorageScope.Assembly, null, null))
			{
				// The file name is passed as the search pattern. It contains no wildcard, so only
				// an exact name match counts.
				if (fileStore.GetFileNames(counterFilePath).Length > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Removes one month's file by its generated name; no existence check is made before the
		/// delete.
		/// </summary>
		public static void DeleteCountersForMonth(int month, int year)
		{
			string counterFilePath = GetCountersFilePath(month, year);
			using (IsolatedStorageFile fileStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Machine | IsolatedStorageScope.Assembly, null, null))
			{
				fileStore.DeleteFile(counterFilePath);
			}
		}

        /// <summary>
        /// Loads the month and returns the entries whose stored group text equals the enum's name,
        /// in file order. An empty list means the month has no entries in that group, while a
        /// missing month throws from GetCountersForMonth.
        /// </summary>
        public static List<Counter> GetGroupOfCounters(eCountersGroups groupName, int month, int year)
            {
                CountersDocument countersDocument = GetCountersForMonth(month, year);
                IEnumerable<Counter> cnt = from s in countersDocument.Counters where s.Group == groupName.ToString() select s;
                return cnt.ToList();
            }

		/// <summary>
		/// Builds a table of every stored month, keyed by "month.year" with no zero padding (for
		/// example "3.2014"), with the loaded CountersDocument as the value. Each file is read once
		/// through GetCountersForMonth.
		/// </summary>
		public static Hashtable GetExistingCountersDocuments()
		{
			Hashtable hashOfCounterDocs = new Hashtable();

			using (IsolatedStorageFile fileStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Machine | IsolatedStorageScope.Assembly, null, null))
			{
				// get all existing counters.
				string[] counterFileNames = fileStore.GetFileNames("Counters*");
				foreach (string counterFileName in counterFileNames)
				{
					// The month is the text between the underscore and the first dot. For
					// "Counters_3.2014.txt" the underscore is at 8 and the first dot at 10, so
					// Substring(9, 10 - 8 - 1 = 1) gives "3".
					int month = Int32.Parse(counterFileName.Substring(counterFileName.IndexOf("_") + 1, counterFileName.IndexOf(".") - counterFileName.IndexOf("_") - 1));
					// The year is the text between the first dot and ".txt". In the same example
					// the first dot is at 10 and ".txt" at 15, so Substring(11, 15 - 10 - 1 = 4)
					// gives "2014".
					int year = Int32.Parse(counterFileName.Substring(counterFileName.IndexOf(".") + 1, counterFileName.IndexOf(".txt") - counterFileName.IndexOf(".") - 1));

					// Assigning through the indexer rather than Add means a repeated key
					// overwrites the earlier entry instead of throwing.
					hashOfCounterDocs[string.Format("{0}.{1}", month, year)] = GetCountersForMonth(month, year);
				}

				return hashOfCounterDocs;
			}
		}

		/// <summary>
		/// Writes the serialization of a newly constructed CountersDocument to the current month's
		/// path. FileMode.Create makes the file or truncates an existing one, which is why
		/// IncrementCounter calls this only after CountersFileExists returns false.
		/// </summary>
		private static void InitCountersFile()
		{
			CountersDocument newCountersDocument = new CountersDocument();
			string counterFilePath = GetCountersFilePath(DateTime.Now.Month, DateTime.Now.Year);

			using (IsolatedStorageFile fileStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Machine | IsolatedStorageScope.Assembly, null, null))
			using (var isoStream = new IsolatedStorageFileStream(counterFilePath, FileMode.Create, fileStore))
			using (var writer = new StreamWriter(isoStream))
			{
				// Closing the writer flushes its buffer into the isolated storage stream before
				// the using blocks dispose it.
				writer.Write(GetJsonSerialization(newCountersDocument));
				writer.Close();
			}
		}

		/// <summary>
		/// Rewrites an existing month file with the given document. FileMode.Open requires the file
		/// to exist, and the increment path guarantees this by creating the file under the same
		/// lock.
		/// </summary>
		private static void SaveCountersFile(CountersDocument countersDocument, int month, int year)
		{
			string counterFilePath = GetCountersFilePath(month, year);

			using (IsolatedStorageFile fileStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Machine | IsolatedStorageScope.Assembly, null, null))
			using (var isoStream = new IsolatedStorageFileStream(counterFilePath, FileMode.Open, fileStore))
			{
				StreamWriter writer = new StreamWriter(isoStream);
				writer.Write(GetJsonSerialization(countersDocument));
				// Close flushes the serialized text into the stream; disposing only the stream
				// would leave the writer's buffered text unwritten.
				writer.Close();
			}
		}

		/// <summary>
		/// Only the Counters list is serialized, so each file is a bare JSON array of counter
		/// objects, and nothing else held on CountersDocument is persisted.
		/// </summary>
		private static string GetJsonSerialization(CountersDocument doc)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(doc.Counters);
		}

		/// <summary>
		/// Mirrors GetJsonSerialization: the JSON array becomes a List&lt;Counter&gt; wrapped in a
		/// fresh CountersDocument.
		/// </summary>
		private static CountersDocument LoadFromJsonSerialization(string jsonString)
		{
			CountersDocument document = new CountersDocument();

            // deserialize into list of counter
            List<Counter> countersList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Counter>>(jsonString);

			// Replaces the new document's list with the deserialized one.
			document.Counters = countersList;

			return document;
		}

		/// <summary>
		/// Builds the store file name with the month and year unpadded; for example, month 3 of
		/// 2014 gives "Counters_3.2014.txt". GetExistingCountersDocuments parses this exact layout
		/// back, so the two must change together.
		/// </summary>
		private static string GetCountersFilePath(int month, int year)
		{
			return string.Format("Counters_{0}.{1}.txt", month, year);
		}

		#endregion Dump-File-MGMT

		#region Current-Document-Data-MGMT

		/// <summary>
		/// Lock object shared by both locking IncrementCounter overloads.
		/// </summary>
		private static readonly Object SyncRoot = new Object();

		private static CountersDocument _CurrentDocument = new CountersDocument();

		#endregion Current-Document-Data-MGMT

		#region Empty Counter Group Mapping

		/// <summary>
		/// Rebuilds the table of allowed counter/group pairs, clearing it first so a repeated call
		/// adds no duplicates. A counter may appear under several groups, and the order of
		/// additions matters because IncrementCounter(eCounters) uses the first pair it finds for a
		/// counter.
		/// </summary>
		private static void FillCounterMappings()
        {
                _countersMappings.Clear();

                // handle Timeline
                _countersMappings.Add(new CounterNameGroupPair(eCounters.EnableRibbon, eCountersGroups.Timeline));
                // Show is added here first, so the single-argument increment of Show counts under
                // Timeline, even though Show also appears under both date-format groups.
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Show, eCountersGroups.Timeline));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.ViewTimeline, eCountersGroups.Timeline));

                // These six layout counters appear again under Change below. NewTimeLine wins for
                // the single-argument increment because it comes first.
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Metro, eCountersGroups.NewTimeLine));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Modern, eCountersGroups.NewTimeLine));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Leaf, eCountersGroups.NewTimeLine));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Gantt, eCountersGroups.NewTimeLine));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Phases, eCountersGroups.NewTimeLine));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Intervals, eCountersGroups.NewTimeLine));

                _countersMappings.Add(new CounterNameGroupPair(eCounters.Marketing, eCountersGroups.NewFromTemplate));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Consulting, eCountersGroups.NewFromTemplate));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Building, eCountersGroups.NewFromTemplate));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.InformationTechnology, eCountersGroups.NewFromTemplate));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Training, eCountersGroups.NewFromTemplate));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.SoftwareDevelopment, eCountersGroups.NewFromTemplate));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.EventPlanning, eCountersGroups.NewFromTemplate));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.ProductDevelopment, eCountersGroups.NewFromTemplate));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.SalesExcellence, eCountersGroups.NewFromTemplate));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Historical, eCountersGroups.NewFromTemplate));

                // Change reuses the layout counters and adds the chronology and conversion
                // counters, which are mapped nowhere else.
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Metro, eCountersGroups.Change));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Modern, eCountersGroups.Change));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Leaf, eCountersGroups.Change));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Gantt, eCountersGroups.Change));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Phases, eCountersGroups.Change));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Intervals, eCountersGroups.Change));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.ChronologyTable, eCountersGroups.Change));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.FlatToGel, eCountersGroups.Change));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.GelToFlat, eCountersGroups.Change));

                // handle date formats
			////////   Milestone Date format
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMM,eCountersGroups.MilestoneDateFormat));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMMM, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_M_yy, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MMMM_yyyy, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MM_yyyy, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_d_MM, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_dd_MMM_yy, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_yy_MM_dd, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMMM_d, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yy_M_d, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_M_d, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MMM, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MM_dd, eCountersGroups.MilestoneDateFormat));

				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMM_yy, eCountersGroups.MilestoneDateFormat));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMMM_yyyy, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_M_yyyy, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MM, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_yy_MMM_dd, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_d_MM_yy, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_dd_MM_yy, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MM_dd, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yy_MMM_dd, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yy_MM_dd, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MM, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MMM_d, eCountersGroups.MilestoneDateFormat));

				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMM_yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_M,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MM_yy, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_d_MMM_yy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_d_MMM,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_MM_dd,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMM_d,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yy_M, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MMMM_d, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MM_d,eCountersGroups.MilestoneDateFormat));

				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMM_yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MMM_dd,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_MMM_d, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MMM_yy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_d_yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMMM_yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_M_d,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_MMM_d_yy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_d, eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_yy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MM_dd_yy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMM_d_yy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMMM_d_yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_M_d_yy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_MMM_d_yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_d_yy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MM_dd_yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMM_d_yyyy,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMMM_dd_yyyy,eCountersGroups.MilestoneDateFormat));

				// The separator and show/hide choices are validated in the same group as the
				// formats themselves.
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Slash,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Dash,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Dot,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Show,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Hide,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.SwitchToInternationalFormats,eCountersGroups.MilestoneDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.SwitchToUSFormats,eCountersGroups.MilestoneDateFormat));

				////////   Task Date format
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMM,eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMMM, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_M_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MMMM_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MM_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_d_MM, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_dd_MMM_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_yy_MM_dd, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMMM_d, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yy_M_d, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_M_d, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MMM, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MM_dd, eCountersGroups.TaskDateFormat));

				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMM_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMMM_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_M_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MM, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_yy_MMM_dd, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_d_MM_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_dd_MM_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MM_dd, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yy_MMM_dd, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yy_MM_dd, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MM, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MMM_d, eCountersGroups.TaskDateFormat));

				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_MMM_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.d_M, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MM_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_d_MMM_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_d_MMM, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_MM_dd, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMM_d, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yy_M, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MMMM_d, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MM_d, eCountersGroups.TaskDateFormat));

				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMM_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy_MMM_dd, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_MMM_d, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.dd_MMM_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_d_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMMM_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_M_d, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_MMM_d_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_d, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MM_dd_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMM_d_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMMM_d_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_M_d_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.ddd_MMM_d_yyyy, eCountersGroups.TaskDateFormat));

				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_d_yy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.M_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MM_dd_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMM_d_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.MMMM_dd_yyyy, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Slash, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Dash, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Dot, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Show, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.Hide, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.SwitchToInternationalFormats, eCountersGroups.TaskDateFormat));
				_countersMappings.Add(new CounterNameGroupPair(eCounters.SwitchToUSFormats, eCountersGroups.TaskDateFormat));

                 //Email
                _countersMappings.Add(new CounterNameGroupPair(eCounters.TimeLineAsPicture, eCountersGroups.Email));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.TimeLineSlideAsPicture, eCountersGroups.Email));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.PowerPointSlideAsAttachment, eCountersGroups.Email));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.CopyTimeLineToClipboard, eCountersGroups.Email));

                // handle manual changes
                _countersMappings.Add(new CounterNameGroupPair(eCounters.EditMilestone, eCountersGroups.Milestone));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.EditTask, eCountersGroups.Task));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.AcceptManualChanges, eCountersGroups.Accept));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.ResetManualChanges, eCountersGroups.Accept));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.StyleChange, eCountersGroups.Style));

                // handle advanced
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Flag, eCountersGroups.ChangeMilestoneMarker));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Triangle, eCountersGroups.ChangeMilestoneMarker));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Diamond, eCountersGroups.ChangeMilestoneMarker));

                _countersMappings.Add(new CounterNameGroupPair(eCounters.Thick, eCountersGroups.TaskShapeThickness));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Thin, eCountersGroups.TaskShapeThickness));

                _countersMappings.Add(new CounterNameGroupPair(eCounters.ShowVertical, eCountersGroups.TaskConnectorsVisibility));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.HideVertical, eCountersGroups.TaskConnectorsVisibility));

                _countersMappings.Add(new CounterNameGroupPair(eCounters.Above, eCountersGroups.TaskPosition));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Below, eCountersGroups.TaskPosition));

                _countersMappings.Add(new CounterNameGroupPair(eCounters.FarLeft, eCountersGroups.TaskTextPosition));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Left, eCountersGroups.TaskTextPosition));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Center, eCountersGroups.TaskTextPosition));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Right, eCountersGroups.TaskTextPosition));

                // Left and Right were already mapped to TaskTextPosition above, so only the
                // two-argument increment can count them here; Split is the one member unique to
                // this group.
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Left, eCountersGroups.TaskDatePosition));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Split, eCountersGroups.TaskDatePosition));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Right, eCountersGroups.TaskDatePosition));

                _countersMappings.Add(new CounterNameGroupPair(eCounters.Upper, eCountersGroups.TimebandPosition));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Middle, eCountersGroups.TimebandPosition));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Lower, eCountersGroups.TimebandPosition));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Custom, eCountersGroups.TimebandPosition));

                // add Addin counters
                _countersMappings.Add(new CounterNameGroupPair(eCounters.HelpPowerPointTutorial, eCountersGroups.Addin));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.HelpVideoTutorials, eCountersGroups.Addin));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.HelpFrequentlyAskedQuestions, eCountersGroups.Addin));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.HelpUpdate, eCountersGroups.Addin));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.HelpAbout, eCountersGroups.Addin));

                _countersMappings.Add(new CounterNameGroupPair(eCounters.Settings, eCountersGroups.Addin));

                _countersMappings.Add(new CounterNameGroupPair(eCounters.FeedbackShowSomeLove, eCountersGroups.Addin));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.FeedbackRegister, eCountersGroups.Addin));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.GeneralFeedback, eCountersGroups.Addin));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.ReportBug, eCountersGroups.Addin));

                _countersMappings.Add(new CounterNameGroupPair(eCounters.Share, eCountersGroups.Addin));
                _countersMappings.Add(new CounterNameGroupPair(eCounters.Upgrade, eCountersGroups.Addin));
		}

        // lazyloading of counter mappings from above
        private static List<CounterNameGroupPair> _countersMappings = new List<CounterNameGroupPair>();
        /// <summary>
        /// Set to true after FillCounterMappings completes. Both IsCounterNameGroupPairValid and
        /// IncrementCounter(eCounters) check it before reading the table.
        /// </summary>
        private static bool isMappingLoaded = false;

		/// <summary>
		/// Returns true only if FillCounterMappings listed that exact counter/group combination; a
		/// counter that exists only under another group still fails.
		/// </summary>
		public static bool IsCounterNameGroupPairValid(eCounters counter, eCountersGroups group )
        {
            if(!isMappingLoaded)
            {
                FillCounterMappings();
                isMappingLoaded = true;
            }

			foreach (CounterNameGroupPair pair in _countersMappings)
			{
				if (pair.counter == counter && pair.group == group)
					return true;
			}
			return false;
		}

		/// <summary>
		/// As of Jan-2014, there is not direct instantiation for date formats but 
		/// only direct mapping for each format.
		/// Writing a list of them was not a good idea + they all would have to be localize.
		/// instead we have dynamic parsing of enumered, This function is used in order to 
		/// fetch the right counter <see cref="eCounters"/> by dataformat alone.
		/// this is an ugly replacemnt from MilestoneObj.dateFormats constant of dataformats.
		/// this function has to be in sync with the end of the parameter name list of enumered eCounters.
		/// </summary>
		/// <param name="dateFormat"></param>
		/// <returns></returns>
		public static eCounters GetDateFormatCounterByString(String dateFormat)
		{
			// replace everything that cannot be used in a parameter name, there is a chance for collisions but
			// as far as current date formats they should be fine.
			String strToParse = dateFormat.Replace(",", String.Empty).Replace("'", String.Empty).Replace("\"", String.Empty).Replace(" ", "_").Replace("/", "_").Replace("-", "_").Replace(".", "_");

			// For example, "ddd, MMM d, yyyy" loses its commas, becomes "ddd_MMM_d_yyyy" and
			// parses to that member, and "dd/MM/yyyy" becomes "dd_MM_yyyy". Different separators
			// collapse to the same name, so "d/M/yy", "d-M-yy" and "d.M.yy" all give d_M_yy. A
			// null format throws from Replace before this try, so it never reaches the fallback.
			try
			{
				// Enum.Parse is case-sensitive here, so "DD/MM/YYYY" fails. A purely numeric
				// string is taken as an underlying value rather than a member name.
				return (eCounters)Enum.Parse(typeof(eCounters), strToParse);
			}
			catch (Exception e)
			{
				Logger.Error(e);
				// Any unrecognized format is logged and counted as MM_dd_yyyy, so failures are
				// folded into that format's counter rather than reported to the caller.
				return eCounters.MM_dd_yyyy;
			}
		}

		#endregion Empty Counter Group Mapping

		#endregion Counter MGM
	}
}
