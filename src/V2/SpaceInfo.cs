/*
 * A mutable 2D position with a facing angle in radians, plus static helpers for angles, exact and
 * approximate distances, proximity tests and circle–line intersection. Update and PointTo turn an
 * offset into a facing through AngleFromOffset, which measures counter-clockwise from +x. Offset
 * is a value-type vector whose arithmetic methods change the instance they are called on and
 * return a copy of it.
 */
namespace V2 {
    using System;

    public class SpaceInfo {

        public float x;
        public float y;
        public float angle;

        public SpaceInfo(float x = 0, float y = 0) {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Wraps the angle by removing whole turns of 2π. The int cast truncates toward zero, so
        /// negative results stay negative. Example: 7 becomes 7 − 6.283 ≈ 0.717, while −1 is
        /// returned unchanged.
        /// </summary>
        public static float IncAngle(float angle, float inc) {
            angle += inc;

            int tmp = (int)(angle / (Math.PI * 2));
            angle -= tmp * (float)Math.PI * 2;

            return angle;
        }

        /// <summary>
        /// When both parts are nonzero, the result lies in [0, 2π). Example: (−1, −1) gives atan(1)
        /// = π/4, then adds π for the third quadrant, giving 5π/4. Purely vertical offsets give
        /// +π/2 or −π/2. An offset of (0, 0) falls into the vertical branch and gives −π/2.
        /// </summary>
        public static float AngleFromOffset(float dx, float dy) {
            double angle = 0;

            if (dx != 0 && dy != 0) {

                angle = Math.Atan(dy / dx);

                if (angle < 0) {
                    if (dx < 0) {
                        angle += Math.PI;
                    } else {
                        angle += Math.PI * 2;
                    }
                }

                if (dx < 0 && dy < 0) {
                    angle += Math.PI;
                }
            } else if (dx == 0) {
                angle = (dy > 0 ? +Math.PI / 2 : -Math.PI / 2);
            } else if (dy == 0) {
                angle = (dx > 0 ? 0 : Math.PI);
            }

            return (float)angle;
        }

        public static float Distance(SpaceInfo lhr, SpaceInfo rhr) {
            return Distance2(lhr.x, rhr.x, lhr.y, rhr.y);
        }

        /// <summary>
        /// Approximates the length as max + 0.3125·min in fixed point scaled by 10000, avoiding a
        /// square root. Example: deltas (3, 4) give 70000 − 15000 − 7500 + 1875 = 49375, which is
        /// 4.9375 instead of 5.
        /// </summary>
        public static float FastDistance(SpaceInfo lhr, SpaceInfo rhr) {
            float dx = lhr.x - rhr.x;
            float dy = lhr.y - rhr.y;

            dx = dx < 0 ? -dx : dx;
            dy = dy < 0 ? -dy : dy;

            int fdx = (int)(dx * 10000);
            int fdy = (int)(dy * 10000);

            int min = fdx > fdy ? fdy : fdx;
            int d = fdx + fdy - (min >> 1) - (min >> 2) + (min >> 4);

            return d / 10000.0f;
        }

        /// <summary>
        /// Same approximation, for callers that already hold absolute deltas.
        /// </summary>
        public static float FastDistance(float abs_dx, float abs_dy) {
            int fdx = (int)(abs_dx * 10000);
            int fdy = (int)(abs_dy * 10000);

            int min = Math.Min(fdx, fdy);
            int d = fdx + fdy - (min >> 1) - (min >> 2) + (min >> 4);

            return d / 10000.0f;
        }

        /// <summary>
        /// The argument order is both x values first, then both y values.
        /// </summary>
        public static float Distance2(float x1, float x2, float y1, float y2) {
            float dy = x1 - x2;
            float dx = y1 - y2;

            return (float)Math.Sqrt(dy * dy + dx * dx);
        }

        /// <summary>
        /// The per-axis check rejects far points without multiplying. The final test is strict, and
        /// a negative tolerance behaves like its absolute value.
        /// </summary>
        public static bool DistanceLessThan(SpaceInfo lhr, SpaceInfo rhr, float tolerance) {
            float diff = tolerance >= 0 ? tolerance : -tolerance;
            float dx = lhr.x - rhr.x;
            float dy = lhr.y - rhr.y;

            dx = dx >= 0 ? dx : -dx;
            dy = dy >= 0 ? dy : -dy;

            if (dx > diff || dy > diff) {
                return false;
            }

            return dx * dx + dy * dy < tolerance * tolerance;
        }

        public static bool Equal(SpaceInfo lhr, SpaceInfo rhr) {
            return DistanceLessThan(lhr, rhr, 1e-4f);
        }

        /// <summary>
        /// A zero move returns early, so a stopped object keeps its last facing instead of taking
        /// the angle of (0, 0).
        /// </summary>
        public void Update(float dx, float dy) {
            if (dx == 0 && dy == 0) {
                return;
            }

            x += dx;
            y += dy;
            angle = AngleFromOffset(dx, dy);
        }

        public void PointTo(SpaceInfo dst) {
            SyncOrientation(dst.x - x, dst.y - y);
        }

        private void SyncOrientation(float dx, float dy) {
            if (dx == 0 && dy == 0) {
                return;
            }
            angle = AngleFromOffset(dx, dy);
        }

        /// <summary>
        /// Returns an independent copy, so later changes to either instance do not reach the other.
        /// </summary>
        public SpaceInfo Clone() {
            return new SpaceInfo() {
                x = this.x,
                y = this.y,
                angle = this.angle
            };
        }

        public void Reset() {
            x = 0;
            y = 0;
            angle = 0;
        }

        public struct Offset {
            public static Offset ZERO = new Offset(0, 0);
            public float x;
            public float y;

            public Offset(float x, float y) {
                this.x = x;
                this.y = y;
            }

            public static Offset Segement(SpaceInfo from, SpaceInfo to) {
                return new Offset(to.x - from.x, to.y - from.y);
            }

            /// <summary>
            /// Because Offset is a struct, Add, Sub, Mul and Normalize change the variable they are
            /// called on and also return that changed value. Calling them on a copy leaves the
            /// original untouched.
            /// </summary>
            public Offset Add(Offset o) {
                x += o.x;
                y += o.y;
                return this;
            }

            public Offset Sub(Offset o) {
                x -= o.x;
                y -= o.y;
                return this;
            }

            public Offset Mul(float f) {
                x *= f;
                y *= f;
                return this;
            }

            public Offset Reverse() {
                return new Offset(-x, -y);
            }

            public float Magnitude() {
                return (float)Math.Sqrt(x * x + y * y);
            }

            /// <summary>
            /// A length under 1e-4 becomes the zero vector instead of being divided by a tiny
            /// magnitude.
            /// </summary>
            public Offset Normalize() {
                float magnitude = Magnitude();
                if (magnitude < 1e-4f) {
                    x = 0;
                    y = 0;
                } else {
                    x /= magnitude;
                    y /= magnitude;
                }
                return this;
            }

            /// <summary>
            /// Scales the vector down only when it is longer than mag, keeping its direction.
            /// Shorter vectors are left as they are.
            /// </summary>
            public void Limit(float mag) {
                float myMag = Magnitude();

                if (myMag > mag) {
                    Mul(mag / myMag);
                }
            }
        }

        /// <summary>
        /// Intersects the line through (x0, y0) with direction (dx, dy) and the circle centred at
        /// (centerX, centerY); note that dy is passed before dx. Returns false for a near-zero
        /// direction or a miss. Near-vertical and near-horizontal directions are solved directly so
        /// that dx is never a divisor. A tangent line yields two equal points.
        /// </summary>
        public static bool IntersectCircleAndLine(out Offset p1, out Offset p2, float dy, float dx, float x0, float y0, float centerX, float centerY, float radius) {
            p1 = Offset.ZERO;
            p2 = Offset.ZERO;

            if (Math.Abs(dx) < 1e-4f && Math.Abs(dy) < 1e-4f) {
                return false;
            }

            if (Math.Abs(dx) < 1e-4f) {
                if (Math.Abs(centerX - x0) > radius) {
                    return false;
                }

                // |x0 − centerX| ≤ radius holds here, so the square root's argument is not
                // negative.
                float tmp = (float)Math.Sqrt(radius * radius - (x0 - centerX) * (x0 - centerX));
                p1.x = x0;
                p1.y = -tmp + centerY;

                p2.x = x0;
                p2.y = tmp + centerY;

                return true;
            }

            if (Math.Abs(dy) < 1e-4f) {
                if (Math.Abs(centerY - y0) > radius) {
                    return false;
                }

                float tmp = (float)Math.Sqrt(radius * radius - (y0 - centerY) * (y0 - centerY));
                p1.x = -tmp + centerX;
                p1.y = y0;

                p2.x = tmp + centerX;
                p2.y = y0;
                return true;
            }

            return IntersectCircleAndLine_Nonsingular(out p1, out p2, dy, dx, x0, y0, centerX, centerY, radius);
        }

        /// <summary>
        /// Substitutes y = kx + (y0 − kx0), with k = dy/dx, into the circle equation. With a as the
        /// intercept minus centerY, this gives (1 + k²)x² + 2(ka − centerX)x + centerX² + a² −
        /// radius² = 0. Dividing by b gives x² + cx + d = 0, which is solved with the quadratic
        /// formula; y is then read back from the line.
        /// </summary>
        static bool IntersectCircleAndLine_Nonsingular(out Offset p1, out Offset p2, float dy, float dx, float x0, float y0, float centerX, float centerY, float radius) {
            p1 = Offset.ZERO;
            p2 = Offset.ZERO;

            float a = (y0 - dy/dx * x0) - centerY;
            float b = 1 + (dy * dy) / (dx * dx);
            float c = 2 * ((dy/dx) * a - centerX) / b;
            float d = (centerX * centerX + a * a - radius * radius) / b;

            float delta = c * c - 4 * d;
            if (delta < 0) {
                return false;
            }

            float sqrt = (float)Math.Sqrt(delta);
            float k = dy / dx;

            p1.x = (sqrt - c) / 2;
            p2.x = (-sqrt - c) / 2;
            p1.y = k * p1.x + (y0 - k * x0);
            p2.y = k * p2.x + (y0 - k * x0);

            return true;
        }
    }

}
