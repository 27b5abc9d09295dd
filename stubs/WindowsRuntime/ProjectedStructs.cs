// Replacement of part of System.Runtime.WindowsRuntime (no registry serves it): the structs onto which the compiler
// projects Windows.Foundation.Point, Size and Rect. Their fields keep the Windows Runtime layout (floats).
namespace Windows.Foundation
{
    public struct Point
    {
        private float _x;
        private float _y;

        public Point(double x, double y)
        {
            _x = (float)x;
            _y = (float)y;
        }

        public double X { get { return _x; } set { _x = (float)value; } }
        public double Y { get { return _y; } set { _y = (float)value; } }
    }

    public struct Size
    {
        private float _width;
        private float _height;

        public Size(double width, double height)
        {
            if (width < 0 || height < 0) throw new global::System.ArgumentException("A size is not negative.");
            _width = (float)width;
            _height = (float)height;
        }

        public double Width { get { return _width; } set { _width = (float)value; } }
        public double Height { get { return _height; } set { _height = (float)value; } }
    }

    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public double X { get { return _x; } }
        public double Y { get { return _y; } }
        public double Width { get { return _width; } }
        public double Height { get { return _height; } }
    }
}
