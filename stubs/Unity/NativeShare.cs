// Stand-in for the NativeShare screenshot-sharing component: there is no share sheet, so a share never succeeds.
using System.Collections;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public bool ShareSuccess { get; private set; }

    public IEnumerator ShareScreenshotWithText(string text, string subject, string title)
    {
        ShareSuccess = false;
        yield return null;
    }
}
