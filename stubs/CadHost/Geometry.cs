// Stand-in for the CAD host's geometry API (Teigha.Geometry): the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Teigha.Geometry
{
    public struct Vector3d
    {
        public static readonly Vector3d XAxis = new Vector3d(1, 0, 0);
        public static readonly Vector3d YAxis = new Vector3d(0, 1, 0);
        public static readonly Vector3d ZAxis = new Vector3d(0, 0, 1);

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public Vector3d(Vector3d v) : this(v.X, v.Y, v.Z) { }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector3d MultiplyBy(double f) => new Vector3d(X * f, Y * f, Z * f);

        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;

        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        public Vector3d GetNormal() => Length == 0 ? this : this / Length;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(double f, Vector3d a) => a.MultiplyBy(f);
        public static Vector3d operator *(Vector3d a, double f) => a.MultiplyBy(f);
        public static Vector3d operator /(Vector3d a, double f) => new Vector3d(a.X / f, a.Y / f, a.Z / f);

        public override string ToString() => Point3d.Format(X, Y, Z);
    }

    public struct Point3d
    {
        public static readonly Point3d Origin = new Point3d(0, 0, 0);

        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3d Add(Vector3d v) => new Point3d(X + v.X, Y + v.Y, Z + v.Z);

        public Vector3d GetVectorTo(Point3d p) => p - this;

        public double DistanceTo(Point3d p) => (p - this).Length;

        public Point3d MultiplyBy(double f) => new Point3d(X * f, Y * f, Z * f);

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator -(Point3d a, Vector3d v) => new Point3d(a.X - v.X, a.Y - v.Y, a.Z - v.Z);
        public static Point3d operator +(Point3d a, Vector3d v) => a.Add(v);

        internal static string Format(double x, double y, double z) =>
            string.Format(CultureInfo.InvariantCulture, "({0:0.####},{1:0.####},{2:0.####})", x, y, z);

        public override string ToString() => Format(X, Y, Z);
    }

    public struct Point2d
    {
        public static readonly Point2d Origin = new Point2d(0, 0);

        public Point2d(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }
    }

    public struct Scale3d
    {
        public Scale3d(double factor) { X = Y = Z = factor; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis) { Origin = origin; Xaxis = xAxis; Yaxis = yAxis; }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis => Xaxis.CrossProduct(Yaxis).GetNormal();
    }

    public class Plane
    {
        private readonly Point3d origin;

        public Plane(Point3d origin, Vector3d normal) { this.origin = origin; Normal = normal.GetNormal(); }

        public Vector3d Normal { get; }

        public CoordinateSystem3d GetCoordinateSystem()
        {
            Vector3d x = Math.Abs(Normal.X) < 0.9 ? Vector3d.XAxis : Vector3d.YAxis;
            x = (x - Normal.MultiplyBy(x.DotProduct(Normal))).GetNormal();
            return new CoordinateSystem3d(origin, x, Normal.CrossProduct(x));
        }
    }

    public class Point3dCollection : List<Point3d>
    {
    }
}
