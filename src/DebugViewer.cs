/*
 * Base for debug screens: Init stores the controller and panel, then calls the SetInit hook, and
 * Open and Close call the SetOpen and SetClose hooks that subclasses override.
 */
using UnityEngine;

public class DebugViewer : MonoBehaviour {
    protected DebugController controller;
    protected UIPanel uiPanel;

    public void Init( DebugController controller, UIPanel uiPanel ) {
        this.controller = controller;
        this.uiPanel = uiPanel;

        SetInit();
    }

    public void Open() {
        SetOpen();
    }

    public void Close() {
        SetClose();
    }

    protected virtual void SetInit() {}

    protected virtual void SetOpen() {}

    protected virtual void SetClose() {}
}
