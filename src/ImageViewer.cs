/*
 * Shows a texture in a full-screen RawImage and lets it be dragged and pinch-zoomed. The static
 * showImage reaches the single instance through dis, sizes the rect and records both the base size
 * and the view size. Update then pans the image, scales that base size by a zoom kept between 1
 * and 2, and clamps the position so the view stays covered, centering any axis that fits inside
 * the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageViewer : MonoBehaviour {
	public static ImageViewer dis;
	public RawImage imageDisplay;
	public RectTransform imageDisplayRect;
	public Vector2 size;
	private static Vector2 cSize;
	private Vector3 mPos;
	private Vector3 iPos;
	private float oldZoom;
	private static float zoom = 1f;



	public ImageViewer()
	{
		// Set at construction so the static methods can reach this component before it is first
		// activated.
		dis = this;
	}



	public static void showImage(RawImage image)
	{
		Texture tex = image.texture;
		if (tex == null)
			return;
		
		cSize = uiCanvas.GetMainGameViewSize();
		zoom = 1f;


		dis.imageDisplay.texture = image.texture;
		dis.imageDisplayRect.anchoredPosition = Vector2.zero;

		Vector2 defS = new Vector2(720,1280);
		float w = defS.x*uiCanvas.dis.scaleFactor;
		float h = defS.y * uiCanvas.dis.scaleFactor;
		float iWidth; float iHeight;
		// The short side is fitted to the reference size scaled by the canvas: with scaleFactor 1,
		// a 1000x2000 texture becomes 720x1440 and a 2000x1000 one becomes 2560x1280.
		if(tex.height > tex.width)
		{
			iWidth = w;
			iHeight = iWidth * ((float)tex.height / (float)tex.width);
		}
		else
		{
			iHeight = h;
			iWidth = iHeight * ((float)tex.width / (float)tex.height);
		}
		dis.imageDisplayRect.sizeDelta = new Vector2(iWidth,iHeight);
		dis.size = dis.imageDisplayRect.sizeDelta;
		dis.gameObject.SetActive(true);
	}



	private void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			mPos = Input.mousePosition;
			iPos = imageDisplayRect.anchoredPosition;
		}

		if(Input.GetMouseButton(0))
		{
			Vector3 mDelt = Input.mousePosition - mPos;
			imageDisplayRect.anchoredPosition = iPos + mDelt;
		}

		//zoom
		float delta = 0;
		if(Input.touchCount == 2)
		{
			DetectTouchMovement.Calculate();
			delta = 0;
			if(Mathf.Abs(DetectTouchMovement.pinchDistanceDelta) > 0)
			{
				delta = DetectTouchMovement.pinchDistanceDelta * Time.deltaTime;
			}
			zoom += delta;
		}
		zoom = Mathf.Clamp(zoom,1,2);

		// oldZoom starts at 0, so the first frame always applies size * zoom; after that the rect
		// is resized only when a pinch changes zoom.
		if(oldZoom != zoom)
		{
			imageDisplayRect.sizeDelta = size * zoom;
		}

		//Clampter
		Vector2 pos 	= imageDisplayRect.anchoredPosition;
		// Half the overflow is the allowed offset each way: a 1440 tall image in a 1280 tall view
		// can move from -80 to 80.
		Vector2 albatwa = (imageDisplayRect.sizeDelta - cSize);
		pos.x = Mathf.Clamp(pos.x,-albatwa.x/2, albatwa.x/2);
		pos.y = Mathf.Clamp(pos.y,-albatwa.y/2, albatwa.y/2);
		imageDisplayRect.anchoredPosition = pos;

		//center
		if(imageDisplayRect.sizeDelta.y <= cSize.y)
		{
			imageDisplayRect.anchoredPosition = new Vector2(
												imageDisplayRect.anchoredPosition.x,
												0);
		}

		if(imageDisplayRect.sizeDelta.x <= cSize.x)
		{
			imageDisplayRect.anchoredPosition = new Vector2(
												0,
												imageDisplayRect.anchoredPosition.y);
		}

		oldZoom = zoom;
	}



	public void close()
	{
		dis.imageDisplay.texture = null;
		dis.gameObject.SetActive(false);
	}

}
