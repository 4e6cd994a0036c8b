// Stand-in for Final IK (namespace RootMotion.FinalIK): LookAtIK and FullBodyBipedIK components whose solvers keep
// the targets and weights the game sets, with Final IK's defaults; no bones are solved here.
using UnityEngine;

namespace RootMotion.FinalIK
{
    [System.Serializable]
    public abstract class IKSolver
    {
        public float IKPositionWeight = 1f;
    }

    [System.Serializable]
    public class IKSolverLookAt : IKSolver
    {
        public Transform target;
        public float bodyWeight = 0.5f;
        public float headWeight = 0.5f;
        public float eyesWeight = 1f;
        public float clampWeight = 0.5f;
        public float clampWeightHead = 0.5f;
        public float clampWeightEyes = 0.5f;
    }

    [System.Serializable]
    public class IKEffector
    {
        public Transform target;
        public float positionWeight;
        public float rotationWeight;
        public float maintainRelativePositionWeight;
    }

    [System.Serializable]
    public class FBIKChain
    {
        public float pull = 1f;
        public float push;
        public float pushParent;
        public float reach = 0.1f;
    }

    [System.Serializable]
    public class IKMapping
    {
    }

    [System.Serializable]
    public class IKMappingLimb : IKMapping
    {
        public float weight = 1f;
        public float maintainRotationWeight;
    }

    [System.Serializable]
    public class IKMappingBone : IKMapping
    {
        public float maintainRotationWeight;
    }

    [System.Serializable]
    public class IKMappingSpine : IKMapping
    {
        public float twistWeight = 1f;
    }

    [System.Serializable]
    public class IKSolverFullBodyBiped : IKSolver
    {
        public float spineStiffness = 0.5f;
        public float pullBodyVertical = 0.5f;
        public float pullBodyHorizontal;

        public IKEffector bodyEffector = new IKEffector();
        public IKEffector leftHandEffector = new IKEffector();
        public IKEffector rightHandEffector = new IKEffector();
        public IKEffector leftFootEffector = new IKEffector();
        public IKEffector rightFootEffector = new IKEffector();

        public FBIKChain leftArmChain = new FBIKChain();
        public FBIKChain rightArmChain = new FBIKChain();
        public FBIKChain leftLegChain = new FBIKChain();
        public FBIKChain rightLegChain = new FBIKChain();

        public IKMappingSpine spineMapping = new IKMappingSpine();
        public IKMappingBone headMapping = new IKMappingBone();
        public IKMappingLimb leftArmMapping = new IKMappingLimb();
        public IKMappingLimb rightArmMapping = new IKMappingLimb();
        public IKMappingLimb leftLegMapping = new IKMappingLimb();
        public IKMappingLimb rightLegMapping = new IKMappingLimb();
    }

    /// <summary>
    /// Empty in this stub: Final IK's IK components update their solver every frame to move the
    /// bones, while these only hold the solver settings the game writes.
    /// </summary>
    public abstract class IK : MonoBehaviour
    {
    }

    public class LookAtIK : IK
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }

    public class FullBodyBipedIK : IK
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }
}
