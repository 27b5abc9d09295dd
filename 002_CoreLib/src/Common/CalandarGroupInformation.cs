/*
 * DayInformation describes one cell of a month calendar: its date and whether it falls outside the
 * month shown. CalendarGroupInformation describes one month and fills its SubDataContainer list
 * with those cells. CalendarControlInit builds the grid as whole Sunday-to-Saturday weeks: days
 * from the previous month before the first, then every day of the month, then days from the next
 * month to finish the last week. SubDataContainer must be assigned before that call, because each
 * step writes into its list.
 */
using System;

namespace CoreLib.Common
{
    public class DayInformation : MediaCommonInformation, IMediaGroupInfo
    {
        #region Properties

        public DayInformation()
            : base()
        {
        }

        /// <summary>
        /// Sets DateModified and SelectedDate to the given date and computes DateYYMMDD through
        /// Utils, so the cell is ready for display.
        /// </summary>
        public DayInformation(DateTime tempDate, bool isOtherMonth)
        {
            this.DateModified = tempDate;
            this.SelectedDate = tempDate;
            this.IsOtherMonth = isOtherMonth;
            #region calendar test
            this.DateYYMMDD = Utils.Date2strMMYYDD(tempDate);

            #endregion
        }
        bool _isOtherMonth;
        public bool IsOtherMonth
        {
            get { return this._isOtherMonth; }
            set { this._isOtherMonth = value; }
        }

        /// <summary>
        /// IMediaGroupInfo 's member
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// IMediaGroupInfo 's member
        /// </summary>

        DateTime _date;
        public DateTime SelectedDate
        {
            get { return _date; }
            set
            {
                _date = value;
            }
        }
        /// <summary>
        /// IMediaGroupInfo 's member
        /// </summary>
        int _Count;
        public int Count
        {
            get { return this._Count; }
            set
            {
                if (this._Count != value)
                {
                    this._Count = value;

                    this.OnPropertyChanged("Count");
                }
            }
        }

        string _CountString = string.Empty;
        public string CountString
        {
            get { return this._CountString; }
            set
            {
                if (this._CountString != value)
                {
                    this._CountString = value;

                    this.OnPropertyChanged("CountString");
                }
            }
        }
        /// <summary>
        /// IMediaGroupInfo 's member
        /// </summary>
        public bool Grouped { get; set; }

        public DataContainer SubDataContainer { get; set; }
        #endregion
    }
    /// <summary>
    /// Count, CountString, Grouped, GroupName and SubDataContainer are redeclared with new, so they
    /// have their own storage. Code that reaches an instance through a DayInformation reference
    /// reads and writes the inherited members instead.
    /// </summary>
    public class CalendarGroupInformation : DayInformation, IMediaGroupInfo
    {
        /// <summary>
        /// IMediaGroupInfo 's member
        /// </summary>
        int _Count = 0;

        public new int Count
        {
            get { return this._Count; }
            set
            {
                if (this._Count != value)
                {
                    this._Count = value;

                    this.OnPropertyChanged("Count");
                }
            }
        }
        string _CountString = string.Empty;
        public new string CountString
        {
            get { return this._CountString; }
            set
            {
                if (this._CountString != value)
                {
                    this._CountString = value;

                    this.OnPropertyChanged("CountString");
                }
            }
        }
        ObservableVector _Days;
        /// <summary>
        /// Returns the list of the SubDataContainer declared in this class, or null while none is
        /// assigned.
        /// </summary>
        public ObservableVector Days
        {
            get
            {
                if (null != SubDataContainer)
                {
                    return SubDataContainer.dataList;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _Days = value;
            }
        }
        /// <summary>
        /// IMediaGroupInfo 's member
        /// </summary>
        public new bool Grouped { get; set; }
        /// <summary>
        /// IMediaGroupInfo 's member
        /// </summary>
        public new string GroupName { get; set; }

        public new DataContainer SubDataContainer { get; set; }

        public void CalendarControlInit(DateTime date, int count)
        {
            DayInformation di = null;
            DateTime dt = new DateTime();
            // GroupName is the year and month joined by a slash, with the month not zero-padded.
            GroupName = date.Year + @"/" + date.Month;
            dt = new DateTime(date.Year, date.Month, 1);
            // Steps back one day at a time and inserts each day at index 0, so earlier days end up
            // first. If the first of the month is a Wednesday, Tuesday, Monday and Sunday are
            // inserted and the list starts Sunday, Monday, Tuesday. A month that starts on a
            // Sunday gets no leading cells.
            while (dt.DayOfWeek != DayOfWeek.Sunday)
            {
                dt = dt.AddDays(-1);
                di = new DayInformation(dt, true);
                SubDataContainer.dataList.Insert(0, di);
            }
            dt = new DateTime(date.Year, date.Month, 1);
            while (date.Year == dt.Year && date.Month == dt.Month)
            {
                di = new DayInformation(dt, false);
                SubDataContainer.dataList.Add(di);
                dt = dt.AddDays(1);
            }
            // After the month loop, dt is the first day of the next month. If it is not a
            // Saturday, the loop adds days until it reaches a Sunday: a next month starting on
            // Wednesday adds Wednesday through Saturday, and one starting on Sunday adds nothing.
            // If it is a Saturday, that single day is added to end the week.
            if (dt.DayOfWeek != DayOfWeek.Saturday)
            {
                while (dt.DayOfWeek != DayOfWeek.Sunday)
                {
                    di = new DayInformation(dt, true);
                    SubDataContainer.dataList.Add(di);
                    dt = dt.AddDays(1);
                }
            }
            else
            {
                di = new DayInformation(dt, true);
                SubDataContainer.dataList.Add(di);
            }
        }
    }
}
