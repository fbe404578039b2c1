/*
 * getxy gives a row-major index: x 2, y 3, width 10 yields 32.
 */
using UnityEngine;

namespace UnityExtensions
{
	public static class ExtensionUtils
	{
		public static Texture2D ToGuiTexture(this Texture2D src)
		{
			return src;
		}

		public static int getxy(int x, int y, int w)
		{
			return y * w + x;
		}
	}
}
