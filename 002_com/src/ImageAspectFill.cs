/*
 * A RawImage that fills its rect without stretching. Whenever the rect changes size, it crops
 * uvRect to the rect's aspect ratio and keeps the crop centred.
 */
using UnityEngine;

public class ImageAspectFill : UnityEngine.UI.RawImage
{
	private void ResizeToFit()
	{
		// exits if the Texture is not assigned
        if (texture == null)
            return;

        float width = rectTransform.rect.width;
        float height = rectTransform.rect.height;

        if (width < 0 || height < 0)
            return;

        float scale = width / height;

        // Texture dimensions
        float textureWidth = texture.width;
        float textureHeight = texture.height;
        float textureScale = textureWidth / textureHeight;

        // A ratio above 1 means the texture is wider than the rect, so the width is cropped.
        // Otherwise the height is cropped; for example, ratio 0.5 gives a band 0.5 tall starting
        // at y 0.25.
        float ratio = textureScale / scale;

        if (ratio > 1)
        {
            // Crops sideways, centred: ratio 1.25 gives widthUV 0.8 starting at x 0.1.
            float widthUV = 1f / ratio;

            uvRect = new Rect((1f - widthUV) / 2, 0, widthUV, 1);
        }
        else
        {
            uvRect = new Rect(0, (1 - ratio) / 2, 1, ratio);
        }
	}

	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();
		ResizeToFit();
	}
}
