/*
 * Keeps the colour widget and the selected shape in step. setColor writes a colour into
 * GetColorPicker and col and refreshes the widget, then updateColor copies the widget's colour
 * into the current object's record and into its material's _Color. Awake applies startingColor
 * this way.
 */
using UnityEngine.UI;
using UnityEngine;




public class ColorPicker : MonoBehaviour
{
    public Color startingColor;

    public ObjectsManager objectsManager;

    public float startingSmoothness, startingMetal;




    public GetColorPicker GetColorPicker;
    public Color col;
    void Awake()
    {
        setColor(startingColor);

        updateColor();
       
    }


    public void updateColor()
    {
        // With no shape selected nothing is written.
        if (objectsManager.currentSculpter != null)
        {
            objectsManager.objects[objectsManager.currentSculpterIndex].color = 
            GetColorPicker.Color;
            objectsManager.objects[objectsManager.currentSculpterIndex].mat.SetColor("_Color",
            GetColorPicker.Color);

        }


    }

    public void setColor (Color col_)
    {
        GetColorPicker.Color = col_;
        col = col_;


        GetColorPicker.updateColor() ;

        updateColor();
    }

}
