/*
 * Maps a latitude/longitude pair to three packed tile ids on a lattice whose spacing comes from a
 * size in feet. hexTilesForSize converts feet to whole meters and calls getXYZ for grid types 0, 1
 * and 2. getXYZ scales the coordinates into planar units, applies a per-type offset, lets
 * hexagonMap snap the point to a lattice vertex, removes the offset and scales back. The methods
 * are static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Security.Cryptography;

namespace Core.Nearby
{
    public class GridHandler
    {
        public GridHandler()
        {
        }

        /// <summary>
        /// hexagonMap passes coordinates already divided by the column and row steps, so this
        /// compares positions in cell units, not in meters.
        /// </summary>
        private static float getDist(float x1, float y1, float x2, float y2)
        {
            return (float)Math.Sqrt(((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)));
        }

        /// <summary>
        /// Snaps a point to a lattice whose columns are step·√3 apart and whose rows are 3·step
        /// apart, with every other half-row shifted by half a column. tyMod3, the point's
        /// fractional position within its row, chooses the case: [0, 0.33] and (0.5, 0.83) snap
        /// directly, and the bands between them search three nearby vertices. The int casts
        /// truncate toward zero, so negative inputs snap toward zero.
        /// </summary>
        private static List<float> hexagonMap(float touchX, float touchY, int step)
        {
            float sqrt3 = (float)Math.Sqrt(3);
            float ystep = step * 3;
            float xstep = step * sqrt3;
            bool isFlat = true;
            var returnFloats = new List<Single>();
            if (isFlat)
            {
                // With step 100, ystep is 300: touchY 50 gives 0.17 (lower row), 200 gives 0.67
                // (half row), and 120 gives 0.4 (search).
                float tyMod3 = (touchY % ystep) / ystep;
                if (tyMod3 <= 0.33 || (tyMod3 > 0.5 && tyMod3 < 0.83))
                {
                    float tyDiv3 = touchY / ystep;
                    if (tyMod3 < 0.5)
                    {   
                        float tx = touchX / xstep;
                        float x = (int)tx * xstep;
                        float y = (int)tyDiv3 * ystep;
                        returnFloats.Add(x);
                        returnFloats.Add(y);
                    }
                    else
                    {
                        // Shifting by half a column before truncating lands on a half-column
                        // vertex: touchX 400 gives (400 − 86.6)/173.2 ≈ 1.81, so x ≈ 1.5·173.2 =
                        // 259.8 and y = 0.5·300 = 150.
                        float tx = (touchX - xstep / 2) / xstep;
                        float x = (float)((int)tx + 0.5) * xstep;
                        float y = (float)((int)tyDiv3 + 0.5) * ystep;
                        returnFloats.Add(x);
                        returnFloats.Add(y);
                    }
                }
                else if (tyMod3 < 0.5)
                {
                    float ty = touchY / ystep;
                    float tx = touchX / xstep;
                    float cx = (int)tx;
                    float cy = (int)ty;

                    // Candidates carry a 0.5/0.165 bias that the results subtract again. So p1
                    // maps back to (cx, cy), and p2 and p3 map to (cx − 0.5, cy + 0.5) and (cx +
                    // 0.5, cy + 0.5), the same vertices the direct branches produce. Ties go to
                    // the later candidate. For touchX 400 and touchY 120, d1 ≈ 0.30 is smallest,
                    // giving (346.4, 0).
                    float p1x = (float)(cx + 0.5);
                    float p1y = (float)(cy + 0.165);
                    float d1 = getDist(p1x, p1y, tx, ty);
                    float p2x = cx;
                    float p2y = (float)(cy + 0.665);
                    float d2 = getDist(p2x, p2y, tx, ty);
                    float p3x = (float)(cx + 1.0f);
                    float p3y = (float)(cy + 0.665);
                    float d3 = getDist(p3x, p3y, tx, ty);
                    if (d1 < d2)
                    {
                        if (d1 < d3)
                        {
                            returnFloats.Add((p1x - 0.5f) * xstep);
                            returnFloats.Add((p1y - 0.165f) * ystep);
                        }
                        else
                        {
                            returnFloats.Add((p3x - 0.5f) * xstep);
                            returnFloats.Add((p3y - 0.165f) * ystep);
                        }
                    }
                    else
                    {
                        if (d2 < d3)
                        {
                            returnFloats.Add((p2x - 0.5f) * xstep);
                            returnFloats.Add((p2y - 0.165f) * ystep);
                        }
                        else
                        {
                            returnFloats.Add((p3x - 0.5f) * xstep);
                            returnFloats.Add((p3y - 0.165f) * ystep);
                        }
                    }
                }
                else
                {
                    float ty = touchY / ystep;
                    float tx = touchX / xstep;
                    float cx = (int)tx;
                    float cy = (int)ty;
                    float p1x = (float)(cx + 0.5);
                    // Above the half row, p1 is the next lower-row vertex and maps back to (cx, cy
                    // + 1).
                    float p1y = (float)(cy + 1.165);
                    float d1 = getDist(p1x, p1y, tx, ty);
                    float p2x = cx;
                    float p2y = (float)(cy + 0.665);
                    float d2 = getDist(p2x, p2y, tx, ty);
                    float p3x = (float)(cx + 1.0f);
                    float p3y = (float)(cy + 0.665);
                    float d3 = getDist(p3x, p3y, tx, ty);
                    if (d1 < d2)
                    {
                        if (d1 < d3)
                        {
                            returnFloats.Add((p1x - 0.5f) * xstep);
                            returnFloats.Add((p1y - 0.165f) * ystep);
                        }
                        else
                        {
                            returnFloats.Add((p3x - 0.5f) * xstep);
                            returnFloats.Add((p3y - 0.165f) * ystep);
                        }
                    }
                    else
                    {
                        if (d2 < d3)
                        {
                            returnFloats.Add((p2x - 0.5f) * xstep);
                            returnFloats.Add((p2y - 0.165f) * ystep);
                        }
                        else
                        {
                            returnFloats.Add((p3x - 0.5f) * xstep);
                            returnFloats.Add((p3y - 0.165f) * ystep);
                        }
                    }
                }
            }
            return returnFloats;
        }

        private static List<float> getXYZ(double x, double y, int gridsize, int gridType)
        {
            float sqrt3 = (float)Math.Sqrt(3);
            float xsize = gridsize;
            float ysize = xsize;
            float xstep = xsize * sqrt3;
            double LengthOfDegreeLng31 = 11132.944444444445;

            // The whole-degree part of x is set aside in flPoint, and only its fraction is scaled
            // by the fixed factor. y is shifted by 180 and scaled by a factor that follows the
            // cosine of the band centre of |x|. For x = −33.9 the band centre is 33.5, the
            // fraction is −0.9 (% keeps the dividend's sign) and flPoint is −33.
            double bottomLat = Math.Abs(x);
            bottomLat = (int)bottomLat;
            bottomLat += 0.5;
            double LengthOfDegreeInMetersLat = 40074784.20772212 * Math.Cos(bottomLat * Math.PI / 180.0) / 360.0;
            double tempLat = x;
            double tempLng = x % 1;
            double flPoint = tempLat - tempLng;
            double mLng = tempLng * LengthOfDegreeLng31;
            y = y + 180;
            double mLat = y * LengthOfDegreeInMetersLat;
            // Type 1 shifts by half of xstep and half the grid size, and type 2 by the grid size,
            // so the three calls snap on shifted copies of one lattice. Any other value acts as
            // type 0. The second switch adds the same shift back.
            switch (gridType)
            {
                case 0:
                    break;
                case 1:
                    mLng -= 0.5 * xstep;
                    mLat -= 0.5 * ysize;
                    break;
                case 2:
                    mLat -= ysize;
                    break;
            }

            var XandY = hexagonMap((float)mLng, (float)mLat, gridsize);

			switch (gridType)
			{
				case 0:
					break;
				case 1:
					XandY[0] = XandY[0] + 0.5f * xstep;
					XandY[1] = XandY[1] + 0.5f * ysize;
					break;
				case 2:
					XandY[1] = XandY[1] + ysize;
					break;
			}

            XandY[0] = (float)(XandY[0] / LengthOfDegreeLng31);
            XandY[0] = (float)(XandY[0] + flPoint);
            // Only the first coordinate gets flPoint back; the second stays in the range shifted
            // by 180.
            XandY[1] = (float)(XandY[1] / LengthOfDegreeInMetersLat);

            return XandY;
        }

        public static List<long> hexTilesForSize(int feet, double latitude, double longitude)
        {
            // Always returns three ids, for grid types 0, 1 and 2 in that order.
            List<long> returnPair = new List<long>();
            // Truncates to whole meters, so 500 feet gives 152.
            int meters = (int)((float)feet / 3.2808399);
            long gridID;

            List<float> p = getXYZ(latitude, longitude, meters, 0);
            // Each coordinate is kept to six decimals; the first is shifted left 32 bits and the
            // second (under 360 degrees, so under 2^32 millionths) fills the low 32 bits.
            gridID = (long)(p[0] * 1000000);
            gridID <<= 32;
            // The mask stops a negative second value from sign-extending over the high 32 bits.
            gridID |= (long)(p[1] * 1000000) & 0xFFFFFFFFL;
            returnPair.Add(gridID);
            p = getXYZ(latitude, longitude, meters, 1);
            gridID = (long)(p[0] * 1000000);
            gridID <<= 32;
            gridID |= (long)(p[1] * 1000000) & 0xFFFFFFFFL;
            returnPair.Add(gridID);
            p = getXYZ(latitude, longitude, meters, 2);
            gridID = (long)(p[0] * 1000000);
            gridID <<= 32;
            gridID |= (long)(p[1] * 1000000) & 0xFFFFFFFFL;
            returnPair.Add(gridID);

            return returnPair;
        }
    }
}
