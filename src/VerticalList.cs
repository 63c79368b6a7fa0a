/*
 * Keeps a list of element objects parented under this RectTransform, which its VerticalLayoutGroup
 * stacks. The batch add methods then activate or deactivate the parent object depending on whether
 * the list is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class VerticalList : MonoBehaviour
{
    public bool isNotDisplayedEmpty = false;
    private RectTransform content;
    private VerticalLayoutGroup contentLayout;
    private bool isActive = true;

    private List<GameObject> elements = new List<GameObject>();

    private bool IsEmpty { 
        get {
            return (elements.Count == 0);
        } 
    }

    void Awake()
    {
        content = transform as RectTransform;
        contentLayout = content.GetComponent<VerticalLayoutGroup>();
    }

    void HideOrShow()
    {
        if (IsEmpty && isNotDisplayedEmpty)
        {
            gameObject.transform.parent.gameObject.SetActive(false);
        }

        if (!IsEmpty && !gameObject.activeInHierarchy)
        {
            gameObject.transform.parent.gameObject.SetActive(true);
        }
    }

    public void AddElement(GameObject el)
    {
        var rectEl = el.transform as RectTransform;

        // Objects without a RectTransform are skipped and not tracked.
        if (rectEl != null)
        {
            elements.Add(el);
            el.transform.SetParent(content, false);
        }
    }

    public void AddElementFirst(GameObject el)
    {
        AddElement(el);
        el.transform.SetAsFirstSibling();
    }

    public void AddElementsBefore(List<GameObject> elems)
    {
        // Reverses the caller's list in place. Each element is then pushed to the front, so the
        // batch ends up first in its original order: [a, b] gives a, b, then the old items.
        elems.Reverse();
        foreach (var el in elems)
            AddElementFirst(el);

        HideOrShow();
    }

    public void AddElements(List<GameObject> elems)
    {
        foreach (var el in elems)
            AddElement(el);

        HideOrShow();
    }

    public void RemoveElement(GameObject el)
    {
        if (elements.Contains(el))
        {
            elements.Remove(el);
            // Only tracked elements are destroyed; others are left alone.
            Destroy(el);
        }
    }

    public void Empty()
    {
        foreach (var el in elements)
        {
            Destroy(el);
        }

        elements.Clear();
    }
}
