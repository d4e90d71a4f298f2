/*
 * An integer-backed enum of gun kinds, where zero means no gun.
 */
using System;

namespace RalvaTo.gun
{
    public enum GunId
    {
        None = 0,
        Direct = 1,
        Random = 2,
        Predictive = 3,
        LinearGun = 4
    }
}
