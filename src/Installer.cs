/*
 * A Unity component that exposes an inspector-assigned GlobalData reference through a read-only
 * property.
 */
using UnityEngine;

public class Installer : MonoBehaviour
{
    [SerializeField]
    protected GlobalData _globalData;
    public GlobalData GobalData { get => _globalData; }
}
