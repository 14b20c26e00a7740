/*
 * Holds a requirement's title and whether it is met; by default it is unmet with an empty title.
 */
using System;
using UnityEngine;

public class AdventureRequirement
{
    public bool IsMet = false;
    public string Title = String.Empty;

    public AdventureRequirement()
    {
    }

    public AdventureRequirement(string title, bool bMet)
    {
        Title = title;
        IsMet = bMet;
    }
}
