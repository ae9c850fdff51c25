/*
 * Once, at Start, sets this camera's viewport so that its horizontal span follows a UI
 * RectTransform. The screen aspect is compared with the 1080x1920 layout aspect. The element's
 * width and x offset are rescaled into screen pixels and then turned into viewport fractions. The
 * y and height values always stay at the fixed constants.
 */
using UnityEngine;

public class BlurCameraResizer : MonoBehaviour
{
    [SerializeField]
    private GameObject resizeToThisObject;
    private Camera cam;

    private const float ORIGIN_W = 1080;
    private const float ORIGIN_H = 1920;
    private const float VIEWPORT_X = 0.119f;
    private const float VIEWPORT_W = 0.76f;
    private const float VIEWPORT_Y = 0.375f;
    private const float VIEWPORT_H = 0.383f;
    private const float VIEWPORT_SCREEN_RATIO = 0.5625f; // 1080 / 1920

    private float currentScreenRatio;

    private RectTransform targetObjectRect;

    private float adjustedGameContentHeight; 
    private float adjustedObjectHeight; 
    private float adjustedObjectY;
    private float deltaYbottomOrigin;

    private float adjustedGameContentWidth;
    private float adjustedObjectWidth;
    private float adjustedObjectX; //positive right of screen center
    private float deltaXleftOrigin;

    private float ratio1vsratio2 = 1;

    private float newViewPort_Y = 0.36f;
    private float newViewPort_H = 0.53f;
    private float newViewPort_X = 0.36f;
    private float newViewPort_W = 0.53f;

    public void Start()
    {
        // These assignments replace the field initialisers, and y and height keep the design
        // constants on every screen.
        newViewPort_Y = VIEWPORT_Y;
        newViewPort_H = VIEWPORT_H;
        newViewPort_X = VIEWPORT_X;
        newViewPort_W = VIEWPORT_W;
        cam = GetComponent<Camera>();

        targetObjectRect = resizeToThisObject.GetComponent<RectTransform>();
        currentScreenRatio = (float)Screen.width / (float)Screen.height;
        // The ratio is below 1 on screens narrower than 9:16, for example 1080x2400 gives 0.45 /
        // 0.5625 = 0.8.
        ratio1vsratio2 = currentScreenRatio / VIEWPORT_SCREEN_RATIO;
        Log.l("P1/P2: " + ratio1vsratio2);

        /************
         * WIDTH
         ***********/
        //Adjust game's width
        adjustedGameContentWidth = Screen.width / ratio1vsratio2;
        Log.l("Real W: " + Screen.width + " Adjusted W: " + adjustedGameContentWidth);

        //sizexx / origw = sizeyy / realw
        adjustedObjectWidth = adjustedGameContentWidth / ORIGIN_W * targetObjectRect.rect.width;
        Log.l("Real Target W: " + targetObjectRect.rect.width + " Adjusted Target W: " + adjustedObjectWidth);

        /************
         * POSITION X
         ***********/
        //sizex / origx = sizey / realx
        adjustedObjectX = adjustedGameContentWidth / ORIGIN_W * targetObjectRect.anchoredPosition.x;
        Log.l("Real Target X: " + targetObjectRect.anchoredPosition.x + " Adjusted Target X: " + adjustedObjectX);

        //x from left = middle + adjX - adjW/2
        deltaXleftOrigin = (Screen.width / 2f + adjustedObjectX - (adjustedObjectWidth / 2));
        // On that 1080x2400 screen the content width is 1080 / 0.8 = 1350. A centred target 800
        // wide then becomes 1000 pixels, its left edge sits at 540 - 500 = 40, and the viewport x
        // is 40 / 1080 ≈ 0.037.
        newViewPort_X = (1f / Screen.width) * deltaXleftOrigin;
        Log.l("X from left: " + deltaXleftOrigin + " Adjusted final X: " + newViewPort_X);

        //Correct ported toolbar (when ratio != 16:9)
        newViewPort_W = VIEWPORT_W / ratio1vsratio2;

        // On that screen the width becomes 0.76 / 0.8 = 0.95, so the viewport widens as the screen
        // gets narrower than 9:16.
        cam.rect = new Rect(newViewPort_X, newViewPort_Y, newViewPort_W, newViewPort_H);
    }
}
