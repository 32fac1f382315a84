using System;
using ELLEDEX.Functions;
using UnityEngine;

namespace TELSANIX {
    [Serializable]
    public class DrawingOfTheWeekContainer {
        public DrawingElementData data;
        [Tooltip("format is dd-MM-yyyy. Example 14-02-18 for 14th february 2018")]
        public string startingDate = "dd-MM-yy";
        [Tooltip("format is dd-MM-yyyy. Example 14-02-18 for 14th february 2018")]
        public string endingDate = "dd-MM-yy";

        /// <summary>
        /// Both dates are parsed as dd-MM-yy when written with a two-digit year, as the defaults and tooltips
        /// show, and as dd-MM-yyyy otherwise.
        /// </summary>
        public bool IsInRange() {
            DateTime start = Date.ToDateTime(startingDate, startingDate != null && startingDate.Length == 8 ? "dd-MM-yy" : "dd-MM-yyyy");
            DateTime end = Date.ToDateTime(endingDate, endingDate != null && endingDate.Length == 8 ? "dd-MM-yy" : "dd-MM-yyyy");
            return Date.DateIsBetweenRange(DateTime.Now, start, end);
        }
    }
}
