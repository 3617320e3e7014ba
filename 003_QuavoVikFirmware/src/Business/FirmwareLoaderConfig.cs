/*
 * Holds one image path per target index from 0 to 6, each starting empty. Any other index throws
 * from the List indexer.
 */
using System.Collections.Generic;

namespace QuavoVik.Firmware.Business
{
	public class FirmwareLoaderConfig
	{
		public const int NumTargets = 7;

		private readonly List<string> _imageFilePaths;

		public FirmwareLoaderConfig()
		{
			_imageFilePaths = new List<string>(NumTargets);
			for (var i = 0; i < NumTargets; i++)
			{
				_imageFilePaths.Add(string.Empty);
			}
		}

		public string GetImageFilePath(int target)
		{
			return _imageFilePaths[target];
		}

		public void SetImageFilePath(int target, string value)
		{
			_imageFilePaths[target] = value;
		}
	}
}
