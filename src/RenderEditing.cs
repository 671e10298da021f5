/*
 * Turns each child of contentHolder whose name starts with "Sub" into a foldable section whose
 * header button switches it between its recorded full size and subFoldedSize and flips its icon
 * vertically.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RenderEditing : MonoBehaviour
{
    public GameObject contentHolder;
    public Vector2 subFoldedSize;
    List<Sub> subsList = new List<Sub>();



    void Start()
    {
        subsList = new List<Sub>();
        int index = -1;
        for (int i = 0; i < contentHolder.transform.childCount; i++)
        {
            GameObject child = contentHolder.transform.GetChild(i).gameObject;
            // Other children are skipped, so index counts only the sections.
            if (!child.name.StartsWith("Sub"))
                continue;

            index++;
            subsList.Add(new Sub());

            subsList[index].holder = child;
            // The full size is recorded here, before any folding, and restored on unfold.
            subsList[index].size = child.GetComponent<RectTransform>().sizeDelta;
            subsList[index].button = child.transform.GetChild(0).GetComponent<Button>();
            subsList[index].icon = subsList[index].button.transform.GetChild(1).gameObject;
            int t = index;
            subsList[index].button.onClick.AddListener(() =>
             {

                 fold(t);
             });
        }
        // No section has index -1, so this folds them all; fold(0) then opens the first one.
        fold(-1, true);
        fold(0);
    }

    private class Sub
    {
        public GameObject holder, icon;
        public Button button;
        public Vector2 size;
        public bool folded;
    }
    /// <summary>
    /// Toggles only the section at index; the others change only when foldAll is set, which folds
    /// them.
    /// </summary>
    void fold(int index, bool foldAll = false)
    {
        for (int i = 0; i < subsList.Count; i++)
        {
            if (i == index)
            {
                subsList[index].folded = !subsList[index].folded;
                subsList[i].holder.GetComponent<RectTransform>().sizeDelta = subsList[index].folded ? subFoldedSize : subsList[i].size;
                subsList[i].icon.transform.localScale = subsList[index].folded ? iconFliped : Vector3.one;
            }
            else if (foldAll)
            {
                subsList[i].holder.GetComponent<RectTransform>().sizeDelta = subFoldedSize;
                subsList[i].folded = true ;
                subsList[i].icon.transform.localScale = iconFliped;
            }
        }
    }

    Vector3 iconFliped = new Vector3(1,-1,1);
}
