/*
 * Holds the game's version string as one shared read-only value.
 */
using UnityEngine;

public static class Version {
    public static readonly string VERSION = "v00.01.07";
}
