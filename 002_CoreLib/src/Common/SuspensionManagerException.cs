using System;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace CoreLib.Common
{
    /// <summary>
    /// Carries a fixed message; the constructor that takes an exception keeps it as InnerException.
    /// </summary>
    public class SuspensionManagerException : Exception
    {
        /// <summary>
        /// Without arguments, the message is the framework default.
        /// </summary>
        public SuspensionManagerException()
        {
        }

        /// <summary>
        /// Constructs a SuspensionManagerException with information about the failure.
        /// </summary>
        /// <param name="e">Exception instance to include</param>
        public SuspensionManagerException(Exception e) : base("SuspensionManager failed", e)
        {
        }
    }
}
