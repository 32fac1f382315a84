// Stand-in for Unity's 2D joints (the Unity engine is not on this machine): only a motor's speed is simulated, by turning the connected wheel and rolling the body.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct JointMotor2D
    {
        [SerializeField] float m_MotorSpeed;
        [SerializeField] float m_MaximumMotorTorque;
        public float motorSpeed { get => m_MotorSpeed; set => m_MotorSpeed = value; }
        public float maxMotorTorque { get => m_MaximumMotorTorque; set => m_MaximumMotorTorque = value; }
    }

    [RequireComponent(typeof(Rigidbody2D))]
    public class Joint2D : Behaviour
    {
        [SerializeField] Rigidbody2D m_ConnectedRigidBody;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            World2D.Add(this);
        }

        public Rigidbody2D connectedBody { get => m_ConnectedRigidBody; set => m_ConnectedRigidBody = value; }
        public Rigidbody2D attachedRigidbody => owner == null ? null : owner.GetComponent<Rigidbody2D>();
    }

    public class AnchoredJoint2D : Joint2D
    {
        [SerializeField] Vector2 m_Anchor, m_ConnectedAnchor;
        public Vector2 anchor { get => m_Anchor; set => m_Anchor = value; }
        public Vector2 connectedAnchor { get => m_ConnectedAnchor; set => m_ConnectedAnchor = value; }
    }

    // Motor: the connected wheel turns clockwise at motorSpeed (deg/s) relative to the body, and the body
    // rolls along its own x axis by motorSpeed × wheel circumference / 360 per second (positive = +x).
    public class WheelJoint2D : AnchoredJoint2D
    {
        [SerializeField] bool m_UseMotor;
        [SerializeField] JointMotor2D m_Motor;
        public bool useMotor { get => m_UseMotor; set => m_UseMotor = value; }
        public JointMotor2D motor { get => m_Motor; set { m_Motor = value; m_UseMotor = true; } }
    }

    // Motor: the connected body turns clockwise at motorSpeed (deg/s) relative to this body.
    public class HingeJoint2D : AnchoredJoint2D
    {
        [SerializeField] bool m_UseMotor;
        [SerializeField] JointMotor2D m_Motor;
        public bool useMotor { get => m_UseMotor; set => m_UseMotor = value; }
        public JointMotor2D motor { get => m_Motor; set { m_Motor = value; m_UseMotor = true; } }
    }
}
