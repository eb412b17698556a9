// Stand-in for the AnimationLib library: a character model of named bones that follow the character's
// position, rotation and flip. The bones come from the character file.
using System.Collections.Generic;
using GameTimer;
using Microsoft.Xna.Framework;

namespace AnimationLib
{
    public class Bone
    {
        private float m_fTrueRotation;

        public string Name { get; private set; }
        public Vector2 Offset { get; private set; }
        public List<Bone> Bones { get; private set; }
        public Vector2 AnchorPosition { get; private set; }

        public Bone(string strName, Vector2 offset)
        {
            Name = strName;
            Offset = offset;
            Bones = new List<Bone>();
        }

        /// <summary>
        /// This bone or the child bone of that name, or null when the model has none.
        /// </summary>
        public Bone GetBone(string strName)
        {
            if (Name == strName)
            {
                return this;
            }
            foreach (Bone child in Bones)
            {
                Bone found = child.GetBone(strName);
                if (null != found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The direction the bone points in the world, in radians.
        /// </summary>
        public float TrueRotation()
        {
            return m_fTrueRotation;
        }

        public void Update(Vector2 parentPosition, float fParentRotation, bool bFlip, float fScale)
        {
            Vector2 offset = bFlip ? new Vector2(-Offset.X, Offset.Y) : Offset;
            AnchorPosition = parentPosition + Vector2.Transform(offset * fScale, Matrix.CreateRotationZ(fParentRotation));
            m_fTrueRotation = bFlip ? fParentRotation + MathHelper.Pi : fParentRotation;
            foreach (Bone child in Bones)
            {
                child.Update(AnchorPosition, fParentRotation, bFlip, fScale);
            }
        }
    }

    public class AnimationContainer
    {
        /// <summary>
        /// The root bone, at the character's position.
        /// </summary>
        public Bone Model { get; private set; }

        public AnimationContainer()
        {
            Model = new Bone("Root", Vector2.Zero);
        }

        public void Update(GameClock rClock, Vector2 position, bool bFlip, float fScale, float fRotation, bool bIgnoreRagdoll)
        {
            Model.Update(position, fRotation, bFlip, fScale);
        }
    }
}
