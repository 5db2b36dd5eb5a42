using System;
using System.Security.Cryptography;




namespace RENNONEX.Core.RNG
{
	public static class CasinoRNG
	{
		/// <summary>
		/// A uniform number from min up to max, max excluded.
		/// </summary>
		public static int GetNumberRange(int min, int max)
		{
			return RandomNumberGenerator.GetInt32(min, max);
		}
	}
}
