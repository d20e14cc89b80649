/*
 * Passes the level number straight on to Application.LoadLevel.
 */
using UnityEngine;

public class LevelsInfo
{
    public static void LoadLevel(int level)
    {
        Application.LoadLevel(level);
    }
}
