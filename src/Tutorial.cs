/*
 * Keeps the trigger spheres for tutorial tips placed at fixed world positions.
 * InitializeStaticMembers must run before any Tutorial is built, because the constructor reads
 * TipPositions through CreateBoundingSpheres. The constructor builds one sphere per tip. SetEscape
 * later swaps in a list where only the last entry has any size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace Minetix.Slink
{
    class Tutorial
    {
        private static SpriteBatch SpriteBatch;
        private static List<Vector3> TipPositions;
        private List<BoundingSphere> sphereList;
        #region STATIC MEMBERS
        public static void InitializeStaticMembers(SpriteBatch spriteBatch)
        {
            SpriteBatch = spriteBatch;
            // Nine positions are added. Their list order is the index that CreateBoundingSpheres
            // and SetEscape refer to.
            TipPositions = new List<Vector3>();
            TipPositions.Add(new Vector3(-461.0f, -64.0f, 0.0f));
            TipPositions.Add(new Vector3(-462.0f, -162.0f, 0.0f));
            TipPositions.Add(new Vector3(-621.0f, -296.0f, 0.0f));
            TipPositions.Add(new Vector3(-820.0f, -640.0f, 0.0f));
            TipPositions.Add(new Vector3(-741.0f, -673.0f, 0.0f));
            TipPositions.Add(new Vector3(-189.0f, -693.0f, 0.0f));
            TipPositions.Add(new Vector3(-135.0f, -727.0f, 0.0f));
            TipPositions.Add(new Vector3(150.0f, -497.0f, 0.0f));
            TipPositions.Add(new Vector3(123.0f, -451.0f, 0.0f));
        }
        #endregion
        public List<BoundingSphere> SphereList
        {
            get { return sphereList; }
            set { sphereList = value; }
        }
        #region CONSTRUCTOR
        public Tutorial()
        {
            CreateBoundingSpheres();
        }
        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// Fills nine default spheres (centre at the origin, radius 0) and then appends a tenth at
        /// tip 1's position with radius 25. The result has 10 entries, and only index 9 has any
        /// size.
        /// </summary>
        public void SetEscape()
        {
            SphereList = new List<BoundingSphere>();
            SphereList = new List<BoundingSphere>();
            for(int i=0;i<TipPositions.Count;i++)
                SphereList.Add(new BoundingSphere());
            SphereList.Add(new BoundingSphere(TipPositions[1], 25.0f));
        }
        #endregion
        #region PRIVATE METHODS
        private void CreateBoundingSpheres()
        {
            SphereList = new List<BoundingSphere>();
            for (int i = 0; i < TipPositions.Count; i++)
            {
                // Tip 2 gets a radius of 60; every other tip gets 25.
                if (i.Equals(2))
                    SphereList.Add(new BoundingSphere(TipPositions[i], 60.0f));
                else
                    SphereList.Add(new BoundingSphere(TipPositions[i], 25.0f));
            }
        }
        #endregion
    }
}
