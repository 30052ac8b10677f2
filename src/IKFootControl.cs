using UnityEngine;

[RequireComponent(typeof(Animator))]
public class IKFootControl : MonoBehaviour
{
    private Animator animator;

    //variables for transorm points before calculation
    private Vector3 LFPosition;
    private Vector3 LTPosition;
    private Vector3 LFIKPosition;
    private Vector3 RFPosition;
    private Vector3 RTPosition;
    private Vector3 RFIKPosition;
    private Quaternion LFIKRotation;
    private Quaternion RFIKRotation;
    private float OHPositionY;
    private float OLFPositionY, ORFPositionY;
    private float OLFRotationX, ORFRotationX;

    [Header("Feet IK")]
    [Range(0f, 2f)] [SerializeField] private float maxStepOffset = 0.74f;
    [SerializeField] private LayerMask groundLayer;
    [Range(0f, 1f)] [SerializeField] private float distanceToGround;
    [Range(0f, 1f)] [SerializeField] private float footIKSpeed = 0.5f;
    [Range(0f, 1f)] [SerializeField] private float hipsIKSpeed = 0.28f;
    [Range(-1f, 1f)] [SerializeField] private float hipsOffset = 0.1f;
    [SerializeField] private string rightWeightCurve = "IKRightFootWeight";
    [SerializeField] private string leftWeightCurve = "IKLeftFootWeight";

    [Header("Feet Settings")]
    [SerializeField] private float footLength;
    [Range(0, 180)] [SerializeField] private float maxAnkleRotation = 30f;
    [Range(0, 0.5f)] [SerializeField] private float maxFootLegthDifference = 0.09f;

    [SerializeField] private Vector3 ankleDimensions;
    [SerializeField] private Vector3 toesDimensions;

    void Start()
    {
        animator = GetComponent<Animator>();

        // Measured once from the right foot bone to the right toes and reused for both feet.
        footLength = (animator.GetBoneTransform(HumanBodyBones.RightToes).position - animator.GetBoneTransform(HumanBodyBones.RightFoot).position).magnitude;
    }

    /// <summary>
    /// Physics casts run here, and OnAnimatorIK applies the stored results later.
    /// </summary>
    void FixedUpdate() // Use this to count boxcast
    {
        // Bone positions are flattened to the parent's height so every cast starts from the
        // character's base.
        AdjustFootPosition(HumanBodyBones.LeftFoot ,HumanBodyBones.LeftToes, ref LFPosition, ref LTPosition);
        AdjustFootPosition(HumanBodyBones.RightFoot, HumanBodyBones.RightToes, ref RFPosition, ref RTPosition);

        SolveFootPosition(LFPosition,LTPosition,leftWeightCurve, ref LFIKPosition, ref LFIKRotation, ref OLFRotationX);
        SolveFootPosition(RFPosition, RTPosition, rightWeightCurve, ref RFIKPosition, ref RFIKRotation, ref ORFRotationX);
    }

    private void OnAnimatorIK(int layerIndex)
    {
        MoveHips();
        MoveFeet(AvatarIKGoal.LeftFoot, LFIKPosition, LFIKRotation, leftWeightCurve, ref OLFPositionY);
        MoveFeet(AvatarIKGoal.RightFoot, RFIKPosition, RFIKRotation, rightWeightCurve, ref ORFPositionY);
    }

    private void SolveFootPosition(Vector3 footPosition, Vector3 toesPosition, string weightCurve, ref Vector3 footIKPosition, ref Quaternion footIKRotation, ref float OFRotationX)
    {
        Vector3 hit1, hit2;

        // The box spans both probe sizes and the foot length. For example, ankle z 0.05, toes z
        // 0.05 and length 0.2 give a half-extent z of 0.15.
        Vector3 boxDimentions = new Vector3((ankleDimensions.x + toesDimensions.x) / 2f, 
                                            (ankleDimensions.y + toesDimensions.y) / 2f, 
                                            (ankleDimensions.z + toesDimensions.z + footLength) / 2f);

        Vector3 point1 = footPosition;
        // The toe probe points along the parent's facing, not the foot bone's, so it stays level.
        Vector3 point2 = point1 + transform.parent.rotation * Vector3.forward * footLength;
        float maxHeight = maxStepOffset + distanceToGround;

        // Starting half a step above the base lets the casts find ground higher than the feet.
        // With 0.74 the start is 0.37 up and the reach is 0.74 plus distanceToGround.
        point1.y += maxStepOffset / 2f;
        point2.y += maxStepOffset / 2f;

        RaycastHit ankleHit;
        bool ankleCast = Physics.BoxCast(point1, ankleDimensions, Vector3.down, out ankleHit, transform.parent.rotation, maxHeight, groundLayer);
        RaycastHit toesHit;
        bool toesCast = Physics.BoxCast(point2, toesDimensions, Vector3.down, out toesHit, transform.parent.rotation, maxHeight , groundLayer);

        hit1 = point1;
        hit2 = point2;

        if (ankleCast && toesCast) //Checking if ankle and toes hits ground, returns hit points
        {
            hit1.y -= ankleHit.distance;
            hit2.y -= toesHit.distance;
        }

        // When only one probe hits, both use its distance so the foot stays flat.
        if (ankleCast && !toesCast) // Checking if only ankle hits ground, returns hit points
        {
            hit1.y -= ankleHit.distance;
            hit2.y -= ankleHit.distance;
        }

        if (!ankleCast && toesCast) // Check if only toes hits ground, returns hit points
        {
            hit1.y -= toesHit.distance;
            hit2.y -= toesHit.distance;
        }

        if (!ankleCast && !toesCast) // If none hits end function
        {
            // A zero position means no ground was found, and MoveHips and MoveFeet then keep the
            // animated pose.
            footIKPosition = Vector3.zero;
            return;
        }

        Vector3 footVector = transform.parent.rotation * Vector3.forward * footLength; // Calculating foot lenght
        Vector3 hitDifference = hit2 - hit1; // Line from toes to ankle

        // The foot only tilts when the ankle-to-toe hit line is close to the real foot length. A
        // much longer line means a ledge or steep ground.
        if (Mathf.Abs(hitDifference.magnitude - footLength) < maxFootLegthDifference) // Checks if its not too steep, terain
        {
            /* The code lines below calculate rotation of the foot. It uses Quaternion to store the rotation. The rotation is calculated by
             * finding out the difference between footVector(simple foot line) and hitDiffence(line from toes to ankle), by using this 
             * rotation is possible to calculate proper position of the toes, when it hits the ground. Linear Interpolation used 
             * to calculate particular rotation of the foot. lerpValue used to store weight value for IK bones rotation. Next lines of code
             * calculate rotation of the foot. */

            Quaternion lerpValue = Quaternion.FromToRotation(footVector, hitDifference); 

            //This code is used to limit the ankle rotation.
            Vector3 lastIKRotation = lerpValue.eulerAngles; // Store rotation as euler angles
            // Euler x lies in 0..360, so tilt one way is just above 0 and the other way just below
            // 360. Each side is clamped separately.
            if(lastIKRotation.x > maxAnkleRotation && lastIKRotation.x < 180f) // Clamp rotation
            {
                lastIKRotation.x = maxAnkleRotation;
            }

            if(lastIKRotation.x < (360f - maxAnkleRotation) && lastIKRotation.x > 180f) // Clamp rotation
            {
                lastIKRotation.x = 360f - maxAnkleRotation;
            }
            lerpValue.eulerAngles = lastIKRotation; // Final rotation after calculation

            // The animation curve weights the tilt, so a weight of 0 leaves the foot untilted.
            lerpValue = Quaternion.Lerp(Quaternion.identity, lerpValue, animator.GetFloat(weightCurve));
            footIKRotation = lerpValue * transform.parent.rotation;

            // Only pitch is smoothed against last frame's value, while yaw and roll follow the new
            // rotation.
            Quaternion lerpRotation = Quaternion.Euler(OFRotationX, footIKRotation.eulerAngles.y, footIKRotation.eulerAngles.z);
            footIKRotation = Quaternion.Lerp(lerpRotation, footIKRotation, footIKSpeed);
            OFRotationX = footIKRotation.eulerAngles.x;

        }
        else // If terain is too steep reset rotation of the foot
        {
            footIKRotation = transform.parent.rotation;
            // Zeroed so the position below is not shifted toward either probe.
            hitDifference = Vector3.zero;
        }

        Vector3 desiredFootIKPosition = (point2 + point1) / 2f; //Desired position will be saved here
        if (Physics.BoxCast(desiredFootIKPosition, boxDimentions, Vector3.down, out RaycastHit footHit, footIKRotation, maxHeight, groundLayer))
        {
            // The foot is placed between the two probes and pulled back by half the hit line, then
            // lowered onto the ground plus distanceToGround.
            footIKPosition = desiredFootIKPosition - (hitDifference / 2f);
            footIKPosition.y -= footHit.distance + distanceToGround;
        }
        else
        {
            footIKRotation = transform.parent.rotation;
            footIKPosition = Vector3.zero;
        }
    }

    private void MoveHips()
    {
        // The hips wait until both feet have targets. A stored height of 0 also counts as not yet
        // set.
        if(RFIKPosition == Vector3.zero || LFIKPosition == Vector3.zero || OHPositionY == 0)
        {
            OHPositionY = animator.bodyPosition.y; // On start save body position
            return;
        }

        // The lowest foot sets the drop. For example, a foot 0.2 below the base with an offset of
        // 0.1 lowers the hips by 0.3.
        float heightDiff = Mathf.Min(LFIKPosition.y, RFIKPosition.y) - transform.parent.position.y - hipsOffset; // Find out which leg is lowest, then calculate position difference. Make adjestments to hipsOffset, if legs goes too low
        Vector3 newHipsPos = animator.bodyPosition + Vector3.up * heightDiff; // Calculate desired height

        // Blending from last frame's height at hipsIKSpeed per call keeps the hips from snapping.
        newHipsPos.y = Mathf.Lerp(OHPositionY, newHipsPos.y, hipsIKSpeed);
        animator.bodyPosition = newHipsPos; // Moved characters hips
        OHPositionY = newHipsPos.y; // Saved last value of the hips for smooth curve
    }

    private void MoveFeet(AvatarIKGoal foot, Vector3 IKPosition, Quaternion IKRotation, string weightCurve, ref float OFPositionY)
    {
        // Position weight is always full. Without a target the foot is set to its own animated
        // position, so nothing moves.
        animator.SetIKPositionWeight(foot, 1f);
        animator.SetIKRotationWeight(foot, animator.GetFloat(weightCurve));

        Vector3 currentIKPosition = animator.GetIKPosition(foot); // Saving current IK position

        if(IKPosition != Vector3.zero)
        {
            // Done in parent space so the smoothed offset is purely along the character's up axis.
            currentIKPosition = transform.parent.InverseTransformPoint(currentIKPosition);
            IKPosition = transform.parent.InverseTransformPoint(IKPosition);

            // The stored offset eases toward the target height and is added onto the animated
            // height.
            float lerpValue = Mathf.Lerp(OFPositionY, IKPosition.y, footIKSpeed);
            currentIKPosition.y += lerpValue;
            OFPositionY = lerpValue;

            currentIKPosition = transform.parent.TransformPoint(currentIKPosition);

            animator.SetIKRotation(foot, IKRotation);
        }

        animator.SetIKPosition(foot, currentIKPosition);
    }

    private void AdjustFootPosition(HumanBodyBones foot, HumanBodyBones toes, ref Vector3 footPosition, ref Vector3 toesPosition)
    {
        footPosition = animator.GetBoneTransform(foot).position;
        footPosition.y = transform.parent.position.y;
        toesPosition = animator.GetBoneTransform(toes).position;
        toesPosition.y = transform.parent.position.y;
    }

    /// <summary>
    /// Returns the eight corners of a rotated box for debug drawing with DrawCubePoints.
    /// </summary>
    private Vector3[] CubePoints(Vector3 center, Vector3 extents, Quaternion rotation)
    {
        return new Vector3[]
        {
            rotation * Vector3.Scale(extents, new Vector3(1,1,1))+center,
            rotation * Vector3.Scale(extents, new Vector3(1,1,-1))+center,
            rotation * Vector3.Scale(extents, new Vector3(1,-1,1))+center,
            rotation * Vector3.Scale(extents, new Vector3(1,-1,-1))+center,
            rotation * Vector3.Scale(extents, new Vector3(-1,1,1))+center,
            rotation * Vector3.Scale(extents, new Vector3(-1,1,-1))+center,
            rotation * Vector3.Scale(extents, new Vector3(-1,-1,1))+center,
            rotation * Vector3.Scale(extents, new Vector3(-1,-1,-1))+center,
        };
    }

    private void DrawCubePoints(Vector3[] points, Color color)
    {
        // Draw bottom
        Debug.DrawLine(points[0], points[1], color);
        Debug.DrawLine(points[0], points[2], color);
        Debug.DrawLine(points[0], points[4], color);

        // Draw top
        Debug.DrawLine(points[7], points[6], color);
        Debug.DrawLine(points[7], points[5], color);
        Debug.DrawLine(points[7], points[3], color);

        // Draw sides
        Debug.DrawLine(points[1], points[3], color);
        Debug.DrawLine(points[1], points[5], color);
        Debug.DrawLine(points[2], points[3], color);
        Debug.DrawLine(points[2], points[6], color);
        Debug.DrawLine(points[4], points[5], color);
        Debug.DrawLine(points[4], points[6], color);
    }
}
