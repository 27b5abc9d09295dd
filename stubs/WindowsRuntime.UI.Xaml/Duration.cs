// Replacement of part of System.Runtime.WindowsRuntime.UI.Xaml (the .NET Framework bridge, served by no registry): the
// struct onto which the compiler projects Windows.UI.Xaml.Duration, in the Windows Runtime layout.
using System;

namespace Windows.UI.Xaml
{
    public struct Duration
    {
        private TimeSpan _timeSpan;
        private DurationType _durationType;

        public Duration(TimeSpan timeSpan)
        {
            _timeSpan = timeSpan;
            _durationType = DurationType.TimeSpan;
        }

        public TimeSpan TimeSpan
        {
            get
            {
                if (_durationType != DurationType.TimeSpan) throw new InvalidOperationException("The duration has no time span.");
                return _timeSpan;
            }
        }

        public static bool operator ==(Duration t1, Duration t2)
        {
            return t1._durationType == t2._durationType && (t1._durationType != DurationType.TimeSpan || t1._timeSpan == t2._timeSpan);
        }

        public static bool operator !=(Duration t1, Duration t2)
        {
            return !(t1 == t2);
        }

        public override bool Equals(object value)
        {
            return value is Duration && this == (Duration)value;
        }

        public override int GetHashCode()
        {
            return _durationType == DurationType.TimeSpan ? _timeSpan.GetHashCode() : _durationType.GetHashCode();
        }
    }
}

namespace Windows.UI.Xaml
{
    // The projected kinds of a Duration; Duration's layout needs it.
    public enum DurationType
    {
        Automatic,
        TimeSpan,
        Forever
    }
}
