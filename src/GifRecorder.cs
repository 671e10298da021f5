/*
 * Records a turntable GIF of the scene once the user has picked a save path. A coroutine first
 * copies the main camera's pose and projection onto a second camera. It then turns the axes object
 * in 5-degree steps and captures one off-screen frame per step. Each frame is passed through
 * Cam.hsvRenderMat and Cam.AddLogo and kept in memory until the turn ends. The frames are then
 * written to the encoder one by one and destroyed, and the original rotation is restored. Start
 * must have run before recording, since it creates the render target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GifEncoder;
public class GifRecorder : MonoBehaviour
{
    public Camera renderCamera;
    public Camera mainCamera;
    RenderTexture renderTexture;
    private AnimatedGifEncoder gifEncoder;
    string gifPath;
    public Cam Cam;
    public GameObject waitScreen;
    public GameObject axes;
    Texture2D frameTexture;
    public void Start()
    {
        Vector2 res = uiCanvas.GetMainGameViewSize();
        // The target is half the game view in each axis, so a 1920x1080 view gives 960x540 frames,
        // with a 24-bit depth buffer.
        renderTexture = new RenderTexture((int)res.x / 2, (int)res.y / 2, 24);
    }

    public void startRecording()
    {
        FileManager.instance.getPath("Save turntable gif", recNow,
            string.Empty, false, ".gif", false, true, "Start recording", "untitled");
    }
    void recNow(string path)
    {
        // An empty path means no file was chosen, so no recording starts.
        if (path != string.Empty)
        {
            gifPath = path;
            popMessage.show("Recording started", popMessage.type.alert);
            StartCoroutine(recordNow());
        }
    }

    IEnumerator recordNow()
    {
        waitScreen.SetActive(true);
        renderCamera.transform.position = mainCamera.transform.position;
        renderCamera.transform.rotation = mainCamera.transform.rotation;
        renderCamera.orthographic = mainCamera.orthographic;
        renderCamera.orthographicSize = mainCamera.orthographicSize;
        renderCamera.fieldOfView = mainCamera.fieldOfView;

        renderCamera.targetTexture = renderTexture;
        List<Texture2D> texs = new List<Texture2D>();
        gifEncoder = new AnimatedGifEncoder(gifPath);
        gifEncoder.SetDelay(33);

        Vector3 initAngle = axes.transform.eulerAngles;
        float angle = 0;
        Vector3 angle_n = initAngle;
        yield return new WaitForSeconds(1);
        int idx = 0;

        // Angles 0, 5, ..., 360 give 73 frames, and 360 is captured too. On that last pass angle_n
        // is not advanced, so the turn stops at a full revolution.
        while (angle <= 360)
        {
            renderCamera.Render();
            RenderTexture.active = renderTexture;
            frameTexture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
            frameTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            frameTexture.Apply();
            // The blit overwrites the render texture with the material-processed frame, and the
            // second ReadPixels copies that result back into the same Texture2D.
            Graphics.Blit(frameTexture, renderTexture, Cam.hsvRenderMat);
            RenderTexture.active = renderTexture;
            frameTexture.ReadPixels(new Rect(0, 0, frameTexture.width, frameTexture.height), 0, 0);
            frameTexture.Apply();


            Cam.AddLogo(frameTexture, false);

            texs.Add(frameTexture);

            if (angle < 360) angle_n.y += 5;
            axes.transform.eulerAngles = angle_n;
            angle += 5;
            idx++;
            yield return new WaitForSeconds(0.000066f);
        }

        yield return 0;
        // Encoding does one frame per update, and each texture is destroyed as soon as it has been
        // added, which frees the frames held in memory.
        for (int x = 0; x < texs.Count; x++)
        {
            gifEncoder.AddFrame(texs[x]);
            Object.Destroy(texs[x]);
            yield return 0;

        }
       
        gifEncoder.Finish();

        renderCamera.targetTexture = null;
        RenderTexture.active = null;
        axes.transform.eulerAngles = initAngle;
        popMessage.show("Finished recording", popMessage.type.normal);
        waitScreen.SetActive(false);
        yield return 0;
        a_d.showAnAd();
    }




}
