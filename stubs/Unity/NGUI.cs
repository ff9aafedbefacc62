// Stand-in for the NGUI user-interface library: plain fields; the host sets them and sends the handler's message.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour { public float sliderValue; }
public class UICamera : MonoBehaviour {
    public bool useKeyboard, useController;
    public static GameObject selectedObject;
}
public class UIButtonKeys : MonoBehaviour { public UIButtonKeys selectOnLeft, selectOnUp, selectOnDown; }
public class UIPopupList : MonoBehaviour {
    public List<string> items = new();
    public string selection;
}
public class UICheckbox : MonoBehaviour { public bool isChecked; }
