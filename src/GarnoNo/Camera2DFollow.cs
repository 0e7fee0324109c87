/*
 * Moves a camera toward a target with smoothed motion, leading the target horizontally in the
 * direction it is moving. SetInitialPosition records the target's start point and the camera's z
 * offset, and StartFollowing turns on the per-physics-step update; calling them in that order lets
 * the first step measure movement from a real start point instead of the origin.
 */
using UnityEngine;

namespace GarnoNo
{
    public class Camera2DFollow : MonoBehaviour
    {
        [HideInInspector]
        public bool IsFollowing;
        public Transform target;

        public float damping = 1;
        public float lookAheadFactor = 3;
        public float lookAheadReturnSpeed = 0.5f;
        public float lookAheadMoveThreshold = 0.1f;

        private float m_OffsetZ;
        private Vector3 m_LastTargetPosition;
        private Vector3 m_CurrentVelocity;
        private Vector3 m_LookAheadPos;

        // Use this for initialization
        void Start()
        {
            // Detaching from any parent leaves the camera's world position driven only by this
            // script.
            transform.parent = null;
        }

        private void FixedUpdate()
        {
            if(!IsFollowing)
                return;

            // only update lookahead pos if accelerating or changed direction
            float xMoveDelta = (target.position - m_LastTargetPosition).x;

           // With the defaults, an x move of -0.2 in one step beats the 0.1 threshold, so the lead
           // becomes (-3,0,0); smaller moves let the lead ease back to zero at 0.5 units per
           // second.
           bool updateLookAheadTarget = Mathf.Abs(xMoveDelta) > lookAheadMoveThreshold;

            if (updateLookAheadTarget)
            {
                m_LookAheadPos = lookAheadFactor*Vector3.right*Mathf.Sign(xMoveDelta);
            }
            else
            {
                m_LookAheadPos = Vector3.MoveTowards(m_LookAheadPos, Vector3.zero, Time.fixedDeltaTime*lookAheadReturnSpeed);
            }

            Vector3 aheadTargetPos = target.position + m_LookAheadPos + Vector3.forward*m_OffsetZ;
            // SmoothDamp takes about damping seconds to close the gap and carries its velocity in
            // m_CurrentVelocity between steps.
            Vector3 newPos = Vector3.SmoothDamp(transform.position, aheadTargetPos, ref m_CurrentVelocity, damping);

            transform.position = (newPos);

            m_LastTargetPosition = target.position;
        }

        public void SetInitialPosition(Vector3 position)
        {
            m_LastTargetPosition = position;
            // Keeping the camera's z distance from the target stops the follow from pulling the
            // camera onto the target's plane.
            m_OffsetZ = (transform.position - target.position).z;
        }

        public void StartFollowing()
        {
            IsFollowing = true;
        }
    }
}
