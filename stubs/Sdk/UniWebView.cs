// Stand-in for the UniWebView plug-in: UpdateInfo only holds one; it shows no page.
using UnityEngine;

public class UniWebView : MonoBehaviour
{
}
