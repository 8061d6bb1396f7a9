/*
 * Captures the screen as a JPG and passes it to the hosting web page as base64 text. Start signals
 * the page that capture is ready, and DoCaptureImage waits until the end of the frame so rendering
 * is finished before the pixels are read.
 */
using UnityEngine;
using System.Collections;

public class Snapthought : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Application.ExternalCall("captureReady");
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void CaptureImage()
    {
        StartCoroutine(DoCaptureImage());
    }

    private IEnumerator DoCaptureImage()
    {
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();

        var jpg = tex.EncodeToJPG();
        Destroy(tex);
        string jpgString = System.Convert.ToBase64String(jpg);

        Application.ExternalCall("sendImage", jpgString);
    }
}
