/*
 * Robocode bullet speed from power: power 3 gives 11, and power 0.1 gives 19.7.
 */
namespace RalvaTo.utils
{
    static class Utils
    {
        static public double GetBulletSpeed(double bulletPower)
        {
            return 20.0 - (3.0 * bulletPower);
        }
    }
}
