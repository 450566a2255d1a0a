/*
 * Shows a no-battery warning naming one part when the local ship has no batteries but has parts
 * that need one. Names are collected in static fields during the frame and settled in LateUpdate.
 * LateUpdate prefers the name shown last frame, so the label does not flip between parts, and then
 * resets the fields for the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BatteryRequiredMessage : MonoBehaviour {

    const string message = "NO BATTERY\nFOR {0}";

    // The stated name has to be used in two consecutive frames to be allowed to display

    static string aNameToUse = null;
    static bool canReuseLastName = false;

    static string lastNameUsed = null;

    public GameObject label;
    public GameObject icon;

    public static void OfferNameToDisplay(string displayName)
    {
        // Uppercased so that the comparison with lastNameUsed, which was stored uppercased, can
        // match. displayName must not be null.
        displayName = displayName.ToUpper();

        if (canReuseLastName)
            return; // already have a name (ending in either the same and good, or the another one that may as well have won)

        // Example: last frame showed LASER. This frame offers GUN and then LASER, and LASER is
        // kept.
        if (displayName == lastNameUsed)
        {
            canReuseLastName = true;
        }
        else if (aNameToUse == null) // won the writing lottery
        {
            aNameToUse = displayName;
        }
    }




    private void LateUpdate()
    {
        var ship = Ship.local;
        if (ship != null && ship.batteries.Count <= 0)
        {
            foreach (var part in ship.parts.Values)
            {
                if (part.GetRequiresBattery())
                    OfferNameToDisplay(part.GetDisplayName());
            }
        }

        // Otherwise the first name offered this frame is used. Null means nothing was offered,
        // which hides both the label and the icon.
        var nameToUse = canReuseLastName ? lastNameUsed : aNameToUse;
        if (nameToUse == null)
        {
            if (label.gameObject.activeSelf) label.gameObject.SetActive(false);
        }
        else
        {
            label.GetComponent<Text>().text = string.Format(message, nameToUse);
            if (!label.gameObject.activeSelf) label.gameObject.SetActive(true);
        }
        if (icon.activeSelf != (nameToUse != null)) icon.SetActive(nameToUse != null);

        lastNameUsed = nameToUse;

        // restore statics
        aNameToUse = null;
        canReuseLastName = false;
    }
}
