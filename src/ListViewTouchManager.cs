/*
 * Turns left mouse presses over list items into a press flag on their data. A press raycasts the
 * UI, and if it hits an item of the linked list whose data can be pressed and is not selected, it
 * sets IsPress and remembers that data until release.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ListViewTouchManager : MonoBehaviour {
    [SerializeField]
    private ListViewSystem listView;

    private IPressable press_selected;

    void Start()
    {
        press_selected = null;
    }

    /// <summary>
    /// Only the first hit that has a BoundingBox and belongs to listView counts; hits on other
    /// lists are skipped.
    /// </summary>
    void Press()
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = Input.mousePosition;
        List<RaycastResult> raysastResults = new List<RaycastResult>();

        BoundingBox box = null;
        EventSystem.current.RaycastAll(data, raysastResults);
        foreach(RaycastResult raycastResult in raysastResults) {
            BoundingBox bb = raycastResult.gameObject.GetComponent<BoundingBox>();
            if(bb == null) {
                continue;
            }
            ListViewItem content = bb.GetContent();
            if(!listView.ContainsContent(content)) {
                continue;
            }

            box = bb;
            break;
        }

        if(box != null) {
            ListViewItem content = box.GetContent();
            ListViewItemData datas = content.Data;
            IPressable data_press = datas as IPressable;
            // Data may implement either interface, both or neither; data that is not ISelectable
            // counts as unselected.
            ISelectable data_select = datas as ISelectable;

            bool isSelected = false;

            // 선택된 애가 있는지 체크
            if(data_select != null) {
                isSelected = data_select.IsSelect;
            }

            //선택가능한거면 선택이 안되있는 애만
            if(!isSelected) {
                if(data_press != null) {
                    data_press.IsPress = true;
                    press_selected = data_press;
                }
            }
        }
    }
    /// <summary>
    /// Clears the flag only on the data remembered by Press, with no new raycast, so release works
    /// even after the pointer has left the item.
    /// </summary>
    void Release()
    {
        if(press_selected != null) {
            IPressable press = press_selected;
            if(press != null) {
                press.IsPress = false;
            }
        }
        press_selected = null;
    }

	// Update is called once per frame
	void Update () {
        if(Input.GetMouseButtonDown(0)) {
            Press();
        }

        if(Input.GetMouseButtonUp(0)) {
            Release();
        }
	}
}
