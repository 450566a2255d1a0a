// Stand-in for the engine's Rect (axis-aligned 2D rectangle).
using System;
using System.Globalization;

namespace UnityEngine {
    public struct Rect : IEquatable<Rect> {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height) {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float x { get => _x; set => _x = value; }
        public float y { get => _y; set => _y = value; }
        public float width { get => _width; set => _width = value; }
        public float height { get => _height; set => _height = value; }

        public Vector2 position {
            get => new Vector2(_x, _y);
            set { _x = value.x; _y = value.y; }
        }

        public Vector2 size {
            get => new Vector2(_width, _height);
            set { _width = value.x; _height = value.y; }
        }

        public Vector2 center {
            get => new Vector2(_x + _width * 0.5f, _y + _height * 0.5f);
            set { _x = value.x - _width * 0.5f; _y = value.y - _height * 0.5f; }
        }

        // Setting a min edge keeps the opposite max edge in place, and vice versa.
        public float xMin {
            get => _x;
            set { float max = xMax; _x = value; _width = max - value; }
        }

        public float yMin {
            get => _y;
            set { float max = yMax; _y = value; _height = max - value; }
        }

        public float xMax {
            get => _x + _width;
            set => _width = value - _x;
        }

        public float yMax {
            get => _y + _height;
            set => _height = value - _y;
        }

        public bool Contains(Vector2 point) {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        /// <summary>
        /// == goes through float.Equals, so two rects with NaN in the same field count as equal
        /// here, unlike Unity, whose operator compares the four fields with == and calls such rects
        /// unequal.
        /// </summary>
        public static bool operator ==(Rect a, Rect b) => a.Equals(b);
        public static bool operator !=(Rect a, Rect b) => !a.Equals(b);

        public bool Equals(Rect other) => _x.Equals(other._x) && _y.Equals(other._y) && _width.Equals(other._width) && _height.Equals(other._height);
        public override bool Equals(object obj) => obj is Rect other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(_x, _y, _width, _height);

        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
        }
    }
}
