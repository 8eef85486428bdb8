/*
 * Computes the forward and inverse discrete Fourier transform of real data of a fixed power-of-two
 * length, in place in the caller's array. Both directions copy into two internal complex buffers,
 * run the shared radix-2 Transform, and convert between the full complex spectrum and the packed
 * layout. The buffers are reused, so one instance must not run two transforms at once.
 */
using System;

namespace Dorvorio.SubtitleEdit.UiLogic.Common;

/// <summary>
/// In-place FFT of real data whose length is a power of two. The spectrum is packed as
/// <c>[re(0), re(N/2), re(1), im(1), re(2), im(2), ...]</c>.
/// </summary>
public sealed class RealFFT
{
    private readonly int _length;
    private readonly double[] _re;
    private readonly double[] _im;

    public RealFFT(int length)
    {
        // length & (length - 1) clears the lowest set bit, so it is zero only for powers of two: 8
        // & 7 = 0, but 6 & 5 = 4.
        if (length < 2 || (length & (length - 1)) != 0)
        {
            throw new ArgumentException("Length must be a power of two of at least 2.", nameof(length));
        }

        _length = length;
        _re = new double[length];
        _im = new double[length];
    }

    public void ComputeForward(double[] data)
    {
        // data must hold at least length values. The imaginary parts start at zero because the
        // input is real.
        Array.Copy(data, _re, _length);
        Array.Clear(_im);
        Transform(false);
        data[0] = _re[0];
        // For real input, bins 0 and N/2 have no imaginary part, so they share the first two
        // slots. Bins above N/2 mirror the lower ones and are dropped. With N = 4, input [1, 0, 0,
        // 0] gives every bin 1, packed as [1, 1, 1, 0].
        data[1] = _re[_length / 2];
        for (var k = 1; k < _length / 2; k++)
        {
            data[2 * k] = _re[k];
            data[2 * k + 1] = _im[k];
        }
    }

    /// <summary>The inverse of <see cref="ComputeForward"/>, scaled by 1/N so that a round trip returns the input.</summary>
    public void ComputeReverse(double[] data)
    {
        var half = _length / 2;
        _re[0] = data[0];
        _im[0] = 0;
        _re[half] = data[1];
        _im[half] = 0;
        for (var k = 1; k < half; k++)
        {
            _re[k] = data[2 * k];
            _im[k] = data[2 * k + 1];
            // Rebuilds the dropped upper half as complex conjugates, X[N-k] = conj(X[k]), so the
            // inverse comes out real.
            _re[_length - k] = data[2 * k];
            _im[_length - k] = -data[2 * k + 1];
        }

        Transform(true);
        for (var i = 0; i < _length; i++)
        {
            // Only the real part is kept. Dividing by N undoes the gain of the two unscaled
            // passes.
            data[i] = _re[i] / _length;
        }
    }

    /// <summary>Iterative radix-2 Cooley-Tukey on the complex buffers.</summary>
    private void Transform(bool inverse)
    {
        var n = _length;
        // Reorders both buffers into bit-reversed index order. j counts upward from the top bit
        // down: for n = 8, i = 1 pairs with j = 4 and i = 3 with j = 6. The i < j test swaps each
        // pair once.
        for (int i = 1, j = 0; i < n; i++)
        {
            var bit = n >> 1;
            for (; (j & bit) != 0; bit >>= 1)
            {
                j ^= bit;
            }

            j ^= bit;
            if (i < j)
            {
                (_re[i], _re[j]) = (_re[j], _re[i]);
                (_im[i], _im[j]) = (_im[j], _im[i]);
            }
        }

        for (var size = 2; size <= n; size <<= 1)
        {
            // The angle is negative for the forward pass and positive for the inverse. The twiddle
            // factor then advances by complex multiplication with w, rather than by calling Cos
            // and Sin at every step.
            var angle = (inverse ? 2 : -2) * Math.PI / size;
            var wRe = Math.Cos(angle);
            var wIm = Math.Sin(angle);
            for (var start = 0; start < n; start += size)
            {
                double curRe = 1, curIm = 0;
                for (var k = 0; k < size / 2; k++)
                {
                    var a = start + k;
                    var b = a + size / 2;
                    var tRe = _re[b] * curRe - _im[b] * curIm;
                    var tIm = _re[b] * curIm + _im[b] * curRe;
                    _re[b] = _re[a] - tRe;
                    _im[b] = _im[a] - tIm;
                    _re[a] += tRe;
                    _im[a] += tIm;
                    var nextRe = curRe * wRe - curIm * wIm;
                    curIm = curRe * wIm + curIm * wRe;
                    curRe = nextRe;
                }
            }
        }
    }
}
