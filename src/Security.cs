/*
 * Decides whether a watcher at a given position and direction sees or hears the player, keeping
 * the results in two flags read through SawPlayer and HeardPlayer. PlayerCheck always runs the
 * sight test but runs the hearing test only when respectBounds is true, so HeardPlayer otherwise
 * keeps its last value. Sight combines a cone test against an eight-way snapped facing, a squared
 * range that differs for SecurityCamera, and a rule that a player in another room or level is
 * visible to a Sentry or Guard only through an open door on the view ray. Hearing overlaps a
 * sphere of the configured radius with the player's sound sphere.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Minetix.Slink
{
    class Security
    {
        /// <summary>
        /// Distance limit along the view ray for a door to count, used by both the sight and
        /// hearing tests.
        /// </summary>
        private const float FLASHLIGHT_RANGE = 125f;

        private float HearRadius;

        private BoundingSphere hearSphere;

        private bool bSawPlayer = false;
        private bool bHeardPlayer = false;

        public bool SawPlayer
        {
            get { return bSawPlayer; }
            set { bSawPlayer = value; }
        }

        public bool HeardPlayer
        {
            get { return bHeardPlayer; }
            set { bHeardPlayer = value; }
        }

        public Security(float hearRadius)
        {
            HearRadius = hearRadius;
        }

        public void PlayerCheck(Vector2 currLocation, Player player, float currDirection, Room room, bool respectBounds, Ray viewRay)
        {
            bSawPlayer = PlayerSeen(currLocation, player, currDirection, room, viewRay);

            if (respectBounds)
            {
                bHeardPlayer = PlayerHeard(currLocation, player, room, viewRay);
            }
        }

        private bool PlayerHeard(Vector2 currLocation, Player player, Room room, Ray viewRay)
        {
            bool soundThroughDoor = false;
            // Ray.Intersects gives the distance to the hit or null for a miss; a null result makes
            // the less-than test false.
            float? inBounds = 0;

            hearSphere = new BoundingSphere(new Vector3(currLocation, 0), HearRadius);

            for (int i = 0; i < room.Doors.Count; i++)
            {
                inBounds = viewRay.Intersects(room.Doors[i].GetBoundingSphere());

                // Only an open door hit within 125 units of the ray origin lets sound through.
                if (inBounds < FLASHLIGHT_RANGE && inBounds != null && room.Doors[i].IsOpen)
                {
                    soundThroughDoor = true;
                    break;
                }
            }

            if (hearSphere.Intersects(player.GetSoundSphere()))
            {
                // The room and level of the player must both match, unless sound reaches through
                // an open door.
                if ((room.Index.Equals(player.CurrentRoom) && room.Level.Equals(player.CurrentLevel)) || soundThroughDoor)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Snaps a direction in radians to one of eight compass vectors in 60 and 30 degree bands;
        /// the angle is first taken into 0 to 2 pi, and the band from 11 pi/6 to pi/6 gives +X.
        /// Diagonals are not normalised, so their length is about 1.41.
        /// </summary>
        public virtual Vector3 GetFacingVector(float currDirection)
        {
            Vector3 result;
            // Maps any angle into 0 to 2 pi before banding. Example: -pi/2 gives -pi/2, then 3pi/2
            // after adding 2 pi, then 3pi/2 after the second modulo, which falls in the band that
            // returns -UnitY.
            currDirection = ((currDirection % MathHelper.TwoPi) + MathHelper.TwoPi) % MathHelper.TwoPi;
            if (currDirection < MathHelper.Pi / 3 && currDirection >= MathHelper.Pi / 6)
            {
                result = new Vector3(1, 1, 0);
            }
            else if (currDirection < MathHelper.Pi * 2 / 3 && currDirection >= MathHelper.Pi / 3)
            {
                result = Vector3.UnitY;
            }
            else if (currDirection < MathHelper.Pi / 6 * 5 && currDirection >= MathHelper.Pi * 2 / 3)
            {
                result = new Vector3(-1, 1, 0);
            }
            else if (currDirection < MathHelper.Pi / 6 * 7 && currDirection >= MathHelper.Pi / 6 * 5)
            {
                result = -Vector3.UnitX;
            }
            else if (currDirection < MathHelper.Pi / 3 * 4 && currDirection >= MathHelper.Pi / 6 * 7)
            {
                result = new Vector3(-1, -1, 0);
            }
            else if (currDirection < MathHelper.Pi / 3 * 5 && currDirection >= MathHelper.Pi / 3 * 4)
            {
                result = -Vector3.UnitY;
            }
            else if (currDirection < MathHelper.Pi / 6 * 11 && currDirection >= MathHelper.Pi / 3 * 5)
            {
                result = new Vector3(1, -1, 0);
            }
            else
            {
                result = Vector3.UnitX;
            }

            return result;
        }

        public bool IsSecondInFOVofFirst(Vector3 posFirst, Vector3 facingFirst, Vector3 posSecond, double fov)
        {
            // Only the direction to the target matters, so distance is left to the caller.
            Vector3 vecToTarget = posSecond - posFirst;
            vecToTarget.Normalize();

            // Cone test: the target is visible when the angle between facing and target is at most
            // fov radians. The facing is normalised, as diagonal facings are about 1.41 long.
            return (Vector3.Dot(Vector3.Normalize(facingFirst), vecToTarget) >= Math.Cos(fov));
        }

        private bool PlayerSeen(Vector2 currLocation, Player player, float currDirection, Room room, Ray viewRay)
        {
            // Both ranges are squared and are compared with a squared distance below.
            float sightRange = Constants.ENEMY_SIGHT_RANGE_SQUARED;

            if (this is SecurityCamera)
            {
                sightRange = Constants.CAMERA_SIGHT_RANGE_SQUARED;
            }

            bool inBounds = false;
            float? doorInBounds = 0;

            bool inFOV = IsSecondInFOVofFirst(new Vector3(currLocation, 0), GetFacingVector(currDirection), new Vector3(player.Position.X, player.Position.Y, 0), Constants.FOV);

            float otherDist = Vector2.DistanceSquared(player.Position, currLocation);

            // Only these two kinds look through doors; any other watcher in a different room never
            // gets inBounds set.
            if (this is Sentry || this is Guard)
            {
                for (int i = 0; i < room.Doors.Count; i++)
                {
                    doorInBounds = viewRay.Intersects(room.Doors[i].GetBoundingSphere());

                    if (doorInBounds < FLASHLIGHT_RANGE && doorInBounds != null && room.Doors[i].IsOpen)
                    {
                        inBounds = true;
                        break;
                    }
                }
            }

            // A player in a different room or on a different level is only visible through an open
            // door found above.
            if (room.Index != player.CurrentRoom || room.Level != player.CurrentLevel)
            {
                if (!inBounds)
                {
                    inFOV = false;
                }
            }

            if (inFOV && otherDist <= sightRange)
            {
                // check for flashlight on or inlight
                if (player.InLight || player.IsFlashlightOn)
                {
                    // A lit player using the stairs is never reported as seen.
                    if (!player.CurrentAction.Equals(Constants.PlayerActions.USE_STAIRS))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
