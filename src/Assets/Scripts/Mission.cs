/*
 * Declares a Unity component that can attach to GameObjects but has no fields or behavior.
 */
using UnityEngine;

public class Mission : MonoBehaviour
{
}
