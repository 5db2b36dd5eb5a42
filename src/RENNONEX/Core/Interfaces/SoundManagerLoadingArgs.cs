using System;




namespace RENNONEX.Core.Interfaces
{
	/// <summary>
	/// Event args of ISoundManager.OnLoading: the asset that is being loaded.
	/// </summary>
	public class SoundManagerLoadingArgs : EventArgs
	{
		public readonly string AssetName;

		public SoundManagerLoadingArgs(string assetName)
		{
			this.AssetName = assetName;
		}
	}
}
