/*
 * Turns a list of models into display objects for the VerticalList on the same object. Each model
 * gets an instance of displayObjectPrefab whose GenericDisplay<T> receives it as Model. SetModels
 * replaces everything, while AddModelsAfter and AddModelsBefore append or prepend both models and
 * displays.
 */
using UnityEngine;
using Obtebex.DataStructs;
using System.Collections.Generic;

[RequireComponent(typeof(VerticalList))]
public class VerticalListFeed<T> : MonoBehaviour where T : class
{
    public GameObject displayObjectPrefab;
    protected VerticalList list;

    protected List<T> models = new List<T>();

    protected List<GameObject> displays = new List<GameObject>();

    void Awake()
    {
        list = GetComponent<VerticalList>();
    }

    protected void SetModels(List<T> models)
    {
        // Copies the given list, so later changes to the caller's list do not reach models.
        this.models = new List<T>(models);
        displays = CreateDisplays(models);
        UpdateList();
    }

    protected void AddModelsAfter(List<T> models)
    {
        List<GameObject> newDisplays = CreateDisplays(models);
        this.models.AddRange(models);

        Debug.Log("Add after " + models.Count + " models");

        list.AddElements(newDisplays);
    }

    protected void AddModelsBefore(List<T> models)
    {
        List<GameObject> newDisplays = CreateDisplays(models);
        List<T> previousModels = new List<T>(this.models);
        this.models = new List<T>(models);
        this.models.AddRange(previousModels);
        list.AddElementsBefore(newDisplays);
    }

    protected List<GameObject> CreateDisplays(List<T> models)
    {
        List<GameObject> newDisplays = new List<GameObject>();

        foreach(T model in models)
        {
            GameObject displayObject = GameObject.Instantiate(displayObjectPrefab);

            // An instance without a matching display component is logged and left out of the
            // returned list.
            GenericDisplay<T> display = displayObject.GetComponent<GenericDisplay<T>>();

            if (display != null)
            {
                display.Model = model;
                newDisplays.Add(displayObject);
            }
            else
            {
                Debug.LogError("Can't find display component", this);
            }
        }

        return newDisplays;
    } 

    protected void UpdateList()
    {
        // Empty destroys the displays the list holds before the new ones are added.
        list.Empty();
        list.AddElements(displays);
    }
}
