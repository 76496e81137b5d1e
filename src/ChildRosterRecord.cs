using System;
using System.Diagnostics;
using System.Collections.Generic;

using CMN;

namespace Staff.New {
	public class ChildRosterRecord {
		public List<List<string>> Records = new List<List<string>>();
		public Dictionary<char, int> Eligibility = new Dictionary<char, int>();

		public static ChildRosterRecord From(CMN.DBItem<Customer>.List_t clients_, Dictionary<DateTime, CMN.DBItem<CustomerService>.List_t> visits, DateTime day) {
			Dictionary<uint, DateTime> incl;
			List<List<String>> ret;
			DateTime start, end;

			incl = new Dictionary<uint, DateTime>();
			ret = new List<List<string>>();

			// Walk back to the most recent October so the columns cover the program year; a March
			// 2024 day gives October 2023, and an October day stays put.
			start = day.Date;
			while (start.Month != 10)
				start = start.AddMonths(-1);

			// For a day on the first of a month this is that month's last day, e.g. March 1 gives
			// March 31.
			end = day.AddMonths(1).AddDays(-1);
			var dicE2C = new Dictionary<char, List<uint>>();
			foreach (var clnt in (List<Customer>) clients_) {
				var found = false;
				var Etype = clnt.EligibilityOn(day.AddMonths(1).AddDays(-1));
				var first = true;

				var v = false;
				foreach (var ent in clnt.Enrolls.Keys) {
					var enrol = clnt.Enrolls[ent];
					// Only periods touching the reported month set v, so only those children count
					// toward the category totals.
					if (DTime.HasIntersection(day, day.AddMonths(1).AddDays(-1), new DTime(ent), enrol))
						v = true;

					DTime enrollStart = null, enrollEnd = null;

					// Keep periods that overlap the span from start to end, including ones that
					// run across its start or its end.
					if (DTime.HasIntersection(start, end, new DTime(ent), enrol)) {
						enrollStart = new DTime(ent);
						enrollEnd = enrol;
					} else if (ent <= start && (enrol == null || enrol.Date >= start)) {
						enrollStart = new DTime(ent);
						enrollEnd = enrol;
					} else if (ent <= end && (enrol == null || enrol.Date >= end)) {
						enrollStart = new DTime(ent);
						enrollEnd = enrol;
					}

					if (enrollStart != null) {
						found = true;

						var data = new List<string>();
						// The name goes only on a child's first row, so later periods read as
						// continuations.
						data.Add(first ? clnt.FullName : " ");
						data.Add(DTime.ToMMddyyyy(clnt.Birthday, "/"));
						data.Add(" ");
						data.Add(" ");
						data.Add(DTime.ToMMddyyyy(enrollStart, "/"));
						// Open-ended periods, and those ending after the span, leave the end date
						// blank.
						data.Add((enrollEnd != null && enrollEnd.Date <= end) ? DTime.ToMMddyyyy(enrollEnd, "/") : "");
						data.Add(Etype == 'F' ? "V" : " ");
						data.Add(Etype == 'R' ? "V" : " ");
						data.Add(Etype == 'P' ? "V" : " ");
						if (Etype != ' ') {
							if(v) {
								if (!dicE2C.ContainsKey(Etype))
									dicE2C[Etype] = new List<uint>();
								// A child with several periods is still counted once per category.
								if (!dicE2C[Etype].Contains(clnt.Id)) {
									Debug.Print(String.Format("{0}\t{1}, {2}", Etype, clnt.LastName, clnt.FirstName));
									dicE2C[Etype].Add(clnt.Id);
								}
							}
						}

						for (var i = 0; i < 12; i++) {
							// The mark appears in every month after the end month. An end on
							// December 15 marks January (i=3) onward.
							var p = enrollEnd == null ? false : enrollEnd.Date.AddDays(1 - enrollEnd.Date.Day) < start.AddMonths(i);
							data.Add(p ? "X" : " ");
						}

						ret.Add(data);
						first = false;
					}
				}
			}
			var rd = new List<string>();
			// Six blanks line the totals up under the F, R and P columns.
			rd.AddRange(new string[] { " ", " ", " ", " ", " ", " " });
			rd.Add(dicE2C.ContainsKey('F') ? dicE2C['F'].Count.ToString() : " ");
			rd.Add(dicE2C.ContainsKey('R') ? dicE2C['R'].Count.ToString() : " ");
			rd.Add(dicE2C.ContainsKey('P') ? dicE2C['P'].Count.ToString() : " ");
			ret.Add(rd);

			var crr = new ChildRosterRecord();
			crr.Eligibility['F'] = dicE2C.ContainsKey('F') ? dicE2C['F'].Count : 0;
			crr.Eligibility['R'] = dicE2C.ContainsKey('R') ? dicE2C['R'].Count : 0;
			crr.Eligibility['P'] = dicE2C.ContainsKey('P') ? dicE2C['P'].Count : 0;

			crr.Records = ret;
			return crr;
		}
	}
}
