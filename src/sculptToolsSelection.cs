/*
 * Holds the sculpt tool in use (0 to 9, the tools SetVerticesJob knows). The tool buttons call
 * selectTool with their tool's index.
 */
using UnityEngine;

public class sculptToolsSelection : MonoBehaviour
{
    public int selectedToolIndex;

    public void selectTool(int index)
    {
        selectedToolIndex = index;
    }
}
