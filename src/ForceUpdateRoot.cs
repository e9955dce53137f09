/*
 * Scene root for the forced-update screen, adding nothing to SceneRoot.
 */
using UnityEngine;

public class ForceUpdateRoot : SceneRoot{
    
}
