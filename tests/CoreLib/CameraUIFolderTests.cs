using System.Reflection;
using CoreLib;
using Xunit;

namespace InfoBoard.Tests.CoreLib
{
    public class CameraUIFolderTests
    {
        [Fact]
        public void CameraRollName_IsTheSameOnEveryLookup()
        {
            // The camera source looks the folder name up several times in one pass.
            var lookup = typeof(CameraUIFolder).GetMethod("GetCameraroll_name", BindingFlags.NonPublic | BindingFlags.Static);
            var first = (string)lookup.Invoke(null, null);
            var second = (string)lookup.Invoke(null, null);

            Assert.Contains(first, CameraUIFolder.SUPPORT_CAMERANAME);
            Assert.Equal(first, second);
        }
    }
}
