// Stand-in for Addressables' AssetReference and AssetLabelReference (the package is not on this machine): serialized keys that Addressables calls accept.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        // In Unity the asset's GUID; here the address the stand-in's asset store knows it by.
        [SerializeField] string m_AssetGUID = "";

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid ?? ""; }

        public virtual object RuntimeKey => m_AssetGUID;
        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetLabelReference
    {
        [SerializeField] string m_labelString = "";

        public string labelString { get => m_labelString; set => m_labelString = value; }
        public override string ToString() => m_labelString;
    }
}
