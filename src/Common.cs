/*
 * An empty script, which Scenes.Level puts on the object named Global.
 */
using System;
using UnityEngine;

[Serializable]
public class Common : MonoBehaviour {
}
