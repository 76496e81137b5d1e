/*
 * Builds a month's child roster as rows of strings, plus a count of children per eligibility
 * category. From walks each client's enrollment periods and adds one row for each period that
 * falls in a window running from an October back to the month's end. Each row carries the child's
 * details, a mark for the child's category and twelve monthly flags. Children whose period touches
 * the reported month are counted once per category. The counts go into a closing totals row and
 * into Eligibility.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using CMN;

namespace Staff.New {
	public class ChildRosterRecord {
		public List<List<string>> Records = new List<List<string>>();
		public Dictionary<char, int> Eligibility = new Dictionary<char, int>();

		public static ChildRosterRecord From(CMN.DBItem<Customer>.List_t clients, Dictionary<DateTime, CMN.DBItem<CustomerService>.List_t> visits, DateTime day) {
			List<List<String>> ret;
			DateTime start, end;

			ret = new List<List<string>>();

			start = day.Date;
			// Steps back month by month to October, keeping the day of the month: a day of 15
			// March 2024 gives 15 October 2023.
			while (start.Month != 10)
				start = start.AddMonths(-1);

			// When day is the 1st, this is the month's last day: 1 March gives 31 March.
			end = day.AddMonths(1).AddDays(-1);
			var childrenByEligibility = new Dictionary<char, List<uint>>();
			foreach (var clnt in clients) {
				var found = false;
				// Eligibility is read once per client, at the month's end, so every row of that
				// client gets the same letter.
				var eligibility = clnt.EligibilityOn(day.AddMonths(1).AddDays(-1));
				var first = true;

				var inMonth = false;
				foreach (var periodStart in clnt.Enrolls.Keys) {
					var periodEnd = clnt.Enrolls[periodStart];
					// Only periods touching the reported month set inMonth, so only those children
					// count toward the category totals.
					if (DTime.HasIntersection(day, day.AddMonths(1).AddDays(-1), new DTime(periodStart), periodEnd))
						inMonth = true;

					DTime enrollStart = null, enrollEnd = null;

					if (DTime.HasIntersection(start, end, new DTime(periodStart), periodEnd)) {
						enrollStart = new DTime(periodStart);
						enrollEnd = periodEnd;
					} else if (periodStart <= start && (periodEnd == null || periodEnd.Date >= start)) {
						enrollStart = new DTime(periodStart);
						enrollEnd = periodEnd;
					} else if (periodStart <= end && (periodEnd == null || periodEnd.Date >= end)) {
						enrollStart = new DTime(periodStart);
						enrollEnd = periodEnd;
					}

					if (enrollStart != null) {
						found = true;

						var data = new List<string>();
						// Only the client's first row shows the name; later rows leave it blank.
						data.Add(first ? clnt.FullName : " ");
						data.Add(DTime.ToMMddyyyy(clnt.Birthday, "/"));
						data.Add(" ");
						data.Add(" ");
						data.Add(DTime.ToMMddyyyy(enrollStart, "/"));
						// An end date is shown only when it falls inside the window; an open or
						// later end is left blank.
						data.Add((enrollEnd != null && enrollEnd.Date <= end) ? DTime.ToMMddyyyy(enrollEnd, "/") : "");
						data.Add(eligibility == 'F' ? "V" : " ");
						data.Add(eligibility == 'R' ? "V" : " ");
						data.Add(eligibility == 'P' ? "V" : " ");
						if (eligibility != ' ') {
							if(inMonth) {
								if (!childrenByEligibility.ContainsKey(eligibility))
									childrenByEligibility[eligibility] = new List<uint>();
								// The Contains check counts a child with several periods only once
								// in each category.
								if (!childrenByEligibility[eligibility].Contains(clnt.Id)) {
									Debug.Print(String.Format("{0}\t{1}, {2}", eligibility, clnt.LastName, clnt.FirstName));
									childrenByEligibility[eligibility].Add(clnt.Id);
								}
							}
						}

						for (var i = 0; i < 12; i++) {
							// Column i is flagged when enrollment ended before month i of the
							// window. With start 1 October and an end of 10 December, 1 December
							// is earlier than 1 January (i=3), so January onward is flagged.
							var p = enrollEnd == null ? false : enrollEnd.Date.AddDays(1 - enrollEnd.Date.Day) < start.AddMonths(i);
							data.Add(p ? "X" : " ");
						}

						ret.Add(data);
						first = false;
					}
				}
			}
			var totals = new List<string>();
			// Six blanks line the counts up under the F, R and P columns of the data rows.
			totals.AddRange(new string[] { " ", " ", " ", " ", " ", " " });
			totals.Add(childrenByEligibility.ContainsKey('F') ? childrenByEligibility['F'].Count.ToString() : " ");
			totals.Add(childrenByEligibility.ContainsKey('R') ? childrenByEligibility['R'].Count.ToString() : " ");
			totals.Add(childrenByEligibility.ContainsKey('P') ? childrenByEligibility['P'].Count.ToString() : " ");
			ret.Add(totals);

			var record = new ChildRosterRecord();
			// A category with no children becomes 0 here, but a blank in the totals row.
			record.Eligibility['F'] = childrenByEligibility.ContainsKey('F') ? childrenByEligibility['F'].Count : 0;
			record.Eligibility['R'] = childrenByEligibility.ContainsKey('R') ? childrenByEligibility['R'].Count : 0;
			record.Eligibility['P'] = childrenByEligibility.ContainsKey('P') ? childrenByEligibility['P'].Count : 0;

			record.Records = ret;
			return record;
		}
	}
}
