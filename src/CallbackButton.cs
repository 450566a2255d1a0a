/*
 * Holds a pressed flag that Press sets and Release clears; reading pressed changes nothing.
 */
using UnityEngine;

public class CallbackButton : MonoBehaviour
{
    bool _pressed;

    public bool pressed
    {
        get
        {
            return _pressed;
        }
    }

    public void Press()
    {
        this._pressed = true;
    }

    public void Release()
    {
        this._pressed = false;
    }
}
