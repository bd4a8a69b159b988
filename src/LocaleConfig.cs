/*
 * Holds a map from string keys to integers in localizations, with no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocaleConfig
{
    public Dictionary<string, int> localizations;
}
