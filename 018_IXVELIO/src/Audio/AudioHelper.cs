/*
 * Converts linear gain to decibels as 20·log10 and back; linear 10 gives 20 dB.
 */
using System;

namespace IXVELIO.Audio
{
    public class AudioHelper
    {
        public static double ConvertLinearToDB(double linear) => Math.Log(linear, 10) * 20;
        public static double ConvertDBToLinear(double db) => Math.Pow(10, db / 20);
    }
}
