/*
 * Extends ScrollRect to track whether a drag is in progress and to end a child LongPressButton's
 * long press when the drag finishes; Start links every child button to this scroll.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

public class LongPressScroll : ScrollRect {
    public bool isDrag { get; private set; }
    [SerializeField]
    private LongPressButton pressedButton;

    void Start() {
        base.Start();
        var lob = GetComponentsInChildren<LongPressButton>();
        foreach(var lb in lob) {
            lb.scroll = this;
        }
    }

    /// <summary>
    /// Remembers the asking button so OnEndDrag can end its press, and reports whether a drag is
    /// running.
    /// </summary>
    public bool CheckPressedStill(LongPressButton button) {
        this.pressedButton = button;
        return isDrag ? true : false;
    }

    public override void OnBeginDrag(PointerEventData eventData) {
        base.OnBeginDrag(eventData);
        isDrag = true;        
    }

    public override void OnEndDrag(PointerEventData eventData) {
        base.OnEndDrag(eventData);
        isDrag = false;
        if(pressedButton) {
            pressedButton.EndPress();
        }
        pressedButton = null;
    }
}
