/*
 * A two-valued enum that tells a horizontal wall source from a vertical one.
 */
using Robocode;
using RalvaTo;
using RalvaTo.gun;
using RalvaTo.utils;
using RalvaTo.tracker;

namespace RalvaTo.move
{
    enum WallGravitySourceDirection
    {
        Horizontal,
        Vertical
    }
}
