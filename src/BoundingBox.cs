/*
 * Holds one ListViewItem reference, which other code sets and reads through SetContent and
 * GetContent.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoundingBox : MonoBehaviour
{
    [SerializeField]
    ListViewItem Content;

    public void SetContent(ListViewItem c)
    {
        Content = c;
    }

    public ListViewItem GetContent()
    {
        return Content;
    }
}
