namespace MathHelpers
{
    /// <summary>Linear and bilinear interpolation, also used to extrapolate past the given points.</summary>
    public static class Interpolator
    {
        /// <summary>Value at x of the line through (Xa, Ya) and (Xb, Yb).</summary>
        public static double Linear(double Xa, double Ya, double Xb, double Yb, double x)
        {
            return Ya + (Yb - Ya) * (x - Xa) / (Xb - Xa);
        }

        /// <summary>Value at x of the line through (Xa, Ya) and (Xb, Yb).</summary>
        public static decimal Linear(decimal Xa, decimal Ya, decimal Xb, decimal Yb, decimal x)
        {
            return Ya + (Yb - Ya) * (x - Xa) / (Xb - Xa);
        }

        /// <summary>Value at (x, y) of the bilinear surface where qij is the value at (xi, yj).</summary>
        public static decimal BiLinear(decimal x0, decimal y0, decimal x1, decimal y1,
            decimal q00, decimal q01, decimal q10, decimal q11, decimal x, decimal y)
        {
            return (q00 * (x1 - x) * (y1 - y) + q10 * (x - x0) * (y1 - y)
                    + q01 * (x1 - x) * (y - y0) + q11 * (x - x0) * (y - y0))
                   / ((x1 - x0) * (y1 - y0));
        }

        /// <summary>f0 at the first position, fN at the last, linear in the position values between.</summary>
        public static decimal[] VetorInterpolado(decimal f0, decimal fN, decimal[] positions)
        {
            var first = positions[0];
            var last = positions[positions.Length - 1];
            var result = new decimal[positions.Length];
            for (int i = 0; i < positions.Length; i++)
                result[i] = Linear(first, f0, last, fN, positions[i]);
            return result;
        }

        /// <summary>
        /// A [row, column] grid bilinear in the row and column values: f00 first row/first column,
        /// f0N first row/last column, fN0 last row/first column, fNN last row/last column.
        /// </summary>
        public static decimal[,] MatrizInterpolada(decimal f00, decimal f0N, decimal fN0, decimal fNN,
            decimal[] rowValues, decimal[] columnValues)
        {
            var x0 = columnValues[0];
            var x1 = columnValues[columnValues.Length - 1];
            var y0 = rowValues[0];
            var y1 = rowValues[rowValues.Length - 1];
            var result = new decimal[rowValues.Length, columnValues.Length];
            for (int i = 0; i < rowValues.Length; i++)
                for (int j = 0; j < columnValues.Length; j++)
                    result[i, j] = BiLinear(x0, y0, x1, y1, f00, fN0, f0N, fNN, columnValues[j], rowValues[i]);
            return result;
        }
    }
}
