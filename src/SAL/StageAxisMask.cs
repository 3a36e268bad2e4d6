/*
 * One bit per stage axis, so axes combine; AxesXY and AxesAll are preset combinations.
 */
using System;

namespace Rendario.Applications.SAL
{
    [Serializable]
    [Flags]
    public enum StageAxisMask
    {
        X = 1,
        Y = 2,
        Z = 4,
        R = 8,
        AT = 16,
        BT = 32,
        AxesXY = X | Y,
        AxesAll = X | Y | Z | R | AT | BT
    }
}
