/*
 * Holds one provider's claim figures, with Average giving daily attendance rounded up to a whole
 * number.
 */
using System;
using System.Collections.Generic;

namespace Staff.New
{
    public class OriginalClaimData
    {
        public String Title = "";
        public Provider Provider = null;
        public Dictionary<char, int> Eligibility = new Dictionary<char,int>();
        public int Capacity = 0;
        public int Days = 0;
        public int Total = 0;
        /// <summary>
        /// Computes Total / Days and rounds any fraction up. For example, 45 over 4 days is 11.25,
        /// which becomes 12. With zero Days it is 0.
        /// </summary>
        public double Average
        {
            get { double d = 0;
                if (Days > 0)
                {
                    d = (Single)Total / Days;
                    if (d > (int)d) d = (int)(d + 1);
                }
                return d;
            }
        }
        public uint[] Meals = new uint[5];

    }
}
