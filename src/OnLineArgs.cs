/*
 * Carries two string settings, StartLevel and Interval, with no defaults or parsing.
 */
using UnityEngine;

public class OnLineArgs {

    public string StartLevel;
    public string Interval;

}
