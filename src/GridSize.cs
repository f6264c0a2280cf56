/*
 * Grid dimensions set in the Inspector and read-only in code. GetGridGlobalSize gives the cell
 * count, for example 10 by 5 by 10 gives 500.
 */
using UnityEngine;

[System.Serializable]
public struct GridSize
{
    [SerializeField] private            int _x_Size;
    [SerializeField] private            int _y_Size;
    [SerializeField] private            int _z_Size;

    public            int X_Size => _x_Size;

    public            int Y_Size => _y_Size;

    public            int Z_Size => _z_Size;

    public int GetGridGlobalSize()
    {
        return _x_Size * _y_Size * _z_Size;
    }
}
