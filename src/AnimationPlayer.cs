#region File Description
//-----------------------------------------------------------------------------
// AnimationPlayer.cs
//
// Based on XNA animation tutorial
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
#endregion

namespace Snakes
{

    /// <summary>
    /// The animation player is in charge of decoding bone position
    /// matrices from an animation clip.
    /// </summary>
    public class AnimationPlayer
    {

        #region Fields


        // Current animation information.
        AnimationClip currentClipValue;
        /// <summary>
        /// Current position within the clip, in clip time.
        /// </summary>
        TimeSpan currentTimeValue;
        /// <summary>
        /// Begin and end mark the group of keyframes that share one timestamp; the loop in
        /// UpdateBoneTransforms walks from Begin to End.
        /// </summary>
        int currentKeyframeBegin;
        int currentKeyframeEnd;
        /// <summary>
        /// Whether playback wraps back to subanimationBegin when it reaches the end.
        /// </summary>
        bool looped;

        /// <summary>
        /// Keyframe index range of the subanimation being played. The end is exclusive, and the
        /// last keyframe used is subanimationEnd - 1.
        /// </summary>
        int subanimationBegin;
        int subanimationEnd;


        // Current animation transform matrices.
        Matrix[] boneTransforms;
        Matrix[] worldTransforms;
        Matrix[] skinTransforms;

        /// <summary>
        /// For each keyframe, the index of the next keyframe for the same bone, or the keyframe
        /// count when there is none.
        /// </summary>
        int[] nextKeyframes;


        SkinningData skinningDataValue;

        /// <summary>
        /// Starts true, so a player with no clip reports it is finished.
        /// </summary>
        private bool isFinished = true;
        #endregion


        public bool IsFinished
        {
            get { return isFinished; }
            set { isFinished = value; }
        }

        #region Initialization

        /// <summary>
        /// Constructs a new animation player.
        /// </summary>
        public AnimationPlayer( SkinningData skinningData)
        {
            if (skinningData == null)
                throw new ArgumentNullException("skinningData");

            skinningDataValue = skinningData;

            boneTransforms = new Matrix[skinningData.BindPose.Count];
            worldTransforms = new Matrix[skinningData.BindPose.Count];
            skinTransforms = new Matrix[skinningData.BindPose.Count];
            // All per-bone arrays are sized by the bind pose bone count.
            wasBoneTransformed = new bool[skinningData.BindPose.Count];
        }

        /// <summary>
        /// Create keyframes used when animating a bone.
        /// </summary>
        /// <param name="clip">Animation that is current</param>
        private void buildNextKeyframes( AnimationClip clip )
        {
            // Makes sure the keyframe structs exist before they are indexed below.
            clip.moveToStructs();

            nextKeyframes = new int[clip.KeyframesStructs.Count];

            for ( int i = 0; i < clip.KeyframesStructs.Count; i++ )
            {
                KeyframeStruct keyframe = clip.KeyframesStructs[i];
                int next = i + 1;

                // Linear search forward for the same bone, which is quadratic in the keyframe
                // count, so this runs only when the clip changes.
                for ( ; next < clip.KeyframesStructs.Count; next++ )
                {
                    if ( clip.KeyframesStructs[next].Bone == keyframe.Bone )
                    {
                        break;
                    }
                }

                // When no later keyframe for this bone is found, next ends as Count, which
                // UpdateBoneTransforms reads as no interpolation partner.
                nextKeyframes[i] = next;

            }

        }

        /// <summary>
        /// Find the key frame corresponding to a timestamp.
        /// </summary>
        /// <param name="clip">Animation</param>
        /// <param name="time">Timestamp</param>
        /// <returns>Index of the key frame</returns>
        public int findStartKeyframe( AnimationClip clip, TimeSpan time )
        {
            clip.moveToStructs();

            int i = 0;

            for ( ; i < clip.KeyframesStructs.Count; i++ )
            {
                // Returns the first keyframe at or after the time, or Count when every keyframe is
                // earlier.
                if ( time <= clip.KeyframesStructs[i].Time )
                {
                    break;
                }
            }

            return i;
        }

        /// <summary>
        /// Find the key frame corresponding to a timestamp.
        /// </summary>
        /// <param name="clip">Animation</param>
        /// <param name="time">Timestamp</param>
        /// <returns>Index of the key frame</returns>
        public int findEndKeyframe( AnimationClip clip, TimeSpan time )
        {
            clip.moveToStructs();

            int i = 0;

            for ( ; i < clip.KeyframesStructs.Count; i++ )
            {
                // Strictly greater than the time, so keyframes at exactly that time are included
                // before the returned index.
                if ( time < clip.KeyframesStructs[i].Time )
                {
                    break;
                }
            }

            return i;
        }

        #endregion

        #region Methods


        /// <summary>
        /// Starts decoding the specified animation clip.
        /// </summary>
        public void StartClip( AnimationClip clip, int subanimationStartKeyframe, int subanimationEndKeyframe, bool looped )
        {
            if (clip == null)
                throw new ArgumentNullException("clip");

            subanimationBegin = subanimationStartKeyframe;
            subanimationEnd = subanimationEndKeyframe;
            
            // Next-keyframe links are rebuilt only for a new clip, because building them is
            // expensive.
            if (currentClipValue != clip)
            {
                buildNextKeyframes(clip);
            }

            currentClipValue = clip;
            // Playback starts at the first keyframe of the subanimation, not at clip time zero.
            currentTimeValue = clip.KeyframesStructs[subanimationBegin].Time;

            currentKeyframeBegin = subanimationBegin;
            currentKeyframeEnd = currentKeyframeBegin;

            // Resets to the bind pose, so bones without keyframes in this range keep their rest
            // transform.
            skinningDataValue.BindPose.CopyTo(boneTransforms, 0);

            this.looped = looped;
            isFinished = false;
        }

        /// <summary>
        /// Advances the current animation position.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime,
                           Matrix rootTransform)
        {
            UpdateBoneTransforms(time, relativeToCurrentTime);
            UpdateWorldTransforms(rootTransform);
            UpdateSkinTransforms();
        }



        /// <summary>
        /// Helper used by the Update method to refresh the BoneTransforms data.
        /// </summary>
        public void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            if (currentClipValue == null)
                throw new InvalidOperationException(
                            "AnimationPlayer.Update was called before StartClip");

            IList<KeyframeStruct> keyframes = currentClipValue.KeyframesStructs;

            // Requires subanimationEnd > subanimationBegin; an empty range would index below the
            // start.
            KeyframeStruct lastKeyframe = keyframes[subanimationEnd - 1];
            TimeSpan localFrameDuration = lastKeyframe.Time - keyframes[subanimationBegin].Time;

            // A subanimation where all keyframes share one time has no length, so the bind pose is
            // shown and nothing is interpolated.
            if ( localFrameDuration == new TimeSpan( 0 ) )
            {
                skinningDataValue.BindPose.CopyTo( boneTransforms, 0 );
                return;
            }

            if (relativeToCurrentTime)
            {
                time += currentTimeValue;

                // If we reached the end, loop back to the start.
                while (time >= keyframes[subanimationEnd - 1].Time && localFrameDuration > TimeSpan.Zero)
                {
                    if ( looped )
                    {
                        time -= localFrameDuration;
                    }
                    else
                    {
                        isFinished = true;
                        break;
                    }
                }
            }

            // Past the clip end a non-looped clip keeps its last pose.
            if (time >= currentClipValue.Duration && !looped)
                return;

            // If the new time is before current time, start from beginning
            if (time < currentTimeValue)
            {
                currentKeyframeBegin = subanimationBegin;
                currentKeyframeEnd = currentKeyframeBegin; // interpolation will wrap
                skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
            }
            
            resetWasBoneTransformed();

            currentTimeValue = time;

            // Extends End over all keyframes that share Begin's timestamp.
            findKeyframeEnd( keyframes );

            // Moves forward group by group until the group holds the current time.
            while (currentKeyframeEnd < subanimationEnd &&
                   currentTimeValue > keyframes[currentKeyframeEnd].Time )
            {
                currentKeyframeBegin = currentKeyframeEnd;
                findKeyframeEnd( keyframes );
            }

            float keyframeAlpha = 0;

            for ( int i = currentKeyframeBegin; i < currentKeyframeEnd; i++ )
            {
                KeyframeStruct keyframe = keyframes[i];
                int nextKeyframeIndex = nextKeyframes[i];

                if ( nextKeyframeIndex < subanimationEnd )
                {
                    // The blend factor is computed once from the first keyframe of the group and
                    // reused for every bone in the group, since all share that timestamp.
                    if ( i == currentKeyframeBegin )
                    {
                        keyframeAlpha = ( float )( ( currentTimeValue - keyframe.Time ).TotalSeconds /
                                                ( keyframes[nextKeyframeIndex].Time - keyframe.Time ).TotalSeconds );

                        // Clamped because the current time can sit outside this keyframe pair.
                        keyframeAlpha = MathHelper.Clamp( keyframeAlpha, 0, 1 );
                    }

                    // Matrix lerp is done element by element, not as a true rotation blend.
                    boneTransforms[keyframe.Bone] = Matrix.Lerp( keyframe.Transform,
                                                              keyframes[nextKeyframeIndex].Transform,
                                                              keyframeAlpha );

                    wasBoneTransformed[keyframe.Bone] = true;
                }
                else
                {
                    
                    boneTransforms[keyframe.Bone] = keyframe.Transform;
                    wasBoneTransformed[keyframe.Bone] = true;
                }
            }
        }

        private void findKeyframeEnd( IList<KeyframeStruct> keyframes )
        {
            while ( currentKeyframeEnd < subanimationEnd &&
                    keyframes[currentKeyframeEnd].Time == keyframes[currentKeyframeBegin].Time )
            {
                currentKeyframeEnd++;
            }
        }


        /// <summary>
        /// Helper used by the Update method to refresh the WorldTransforms data.
        /// </summary>
        public void UpdateWorldTransforms(Matrix rootTransform)
        {            
            // Root bone.
            worldTransforms[0] = boneTransforms[0] * rootTransform *
            new Matrix(1, 0, 0, 0,
            0, 1, 0, 0,
            0, 0, -1, 0,
            0, 0, 0, 1);

            // Child bones.
            for (int bone = 1; bone < worldTransforms.Length; bone++)
            {
                int parentBone = skinningDataValue.SkeletonHierarchy[bone];

                worldTransforms[bone] = boneTransforms[bone] *
                                        worldTransforms[parentBone];
            }
        }


        /// <summary>
        /// Helper used by the Update method to refresh the SkinTransforms data.
        /// </summary>
        public void UpdateSkinTransforms()
        {
            for (int bone = 0; bone < skinTransforms.Length; bone++)
            {
                // Inverse bind pose times world gives the offset of each bone from its rest pose
                // for skinning.
                skinTransforms[bone] = skinningDataValue.InverseBindPose[bone] *
                                       worldTransforms[bone];
            }
        }


        /// <summary>
        /// Gets the current bone transform matrices, relative to their parent bones.
        /// </summary>
        public Matrix[] GetBoneTransforms()
        {
            // These return the internal arrays, not copies, so they change on the next update.
            return boneTransforms;
        }


        /// <summary>
        /// Gets the current bone transform matrices,
        /// in absolute format relative to the entire model.
        /// </summary>
        public Matrix[] GetWorldTransforms()
        {
            return worldTransforms;
        }


        /// <summary>
        /// Gets the current bone transform matrices,
        /// relative to the skinning bind pose.
        /// </summary>
        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }

        bool[] wasBoneTransformed;

        /// <summary>
        /// Was the bone transformed during last update
        /// </summary>
        /// <returns>true if transformd</returns>
        public bool[] WasBoneTransformed()
        {
            return wasBoneTransformed;
        }

        /// <summary>
        /// Cleared on each update, so the flags only cover the last call.
        /// </summary>
        public void resetWasBoneTransformed()
        {
            for ( int i = 0; i < wasBoneTransformed.Length; i++ )
            {
                wasBoneTransformed[i] = false;
            }
        }

        #endregion


        #region Properties


        /// <summary>
        /// Gets the clip currently being decoded.
        /// </summary>
        public AnimationClip CurrentClip
        {
            get { return currentClipValue; }
        }
        /// <summary>
        /// Gets the current play position.
        /// </summary>
        public TimeSpan CurrentTime
        {
            get { return currentTimeValue; }
        }

        #endregion
    }
}
