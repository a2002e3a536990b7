/*
 * ScriptableObject asset with one GunSpecs entry per weapon. Survivor controllers find a gun's
 * entry by matching its GunType with FindIndex. They then scale firerate, clipsize and damage by
 * the survivor's level.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "GunsData", menuName = "GunsData")]
public class GunsData : ScriptableObject
{
    /// <summary>
    /// Entries are looked up by type, not position. Every GunType a survivor can carry needs an
    /// entry: otherwise FindIndex returns -1 and the list indexer throws.
    /// </summary>
    public List<GunSpecs> gunspecs;
    [System.Serializable]
    public class GunSpecs
    {
        public GunType type;
        /// <summary>
        /// Base seconds between shots at level 1.
        /// </summary>
        public float firerate;
        public float distance;
        public int damage;
        public int clipsize;
        public AudioClip shot;
        public AudioClip reload;
        public Sprite icon;
        public Sprite gunsprite;
        public Sprite clipsprite;
    }
    public enum GunType
    {
        AK47,
        DE,
        Dragunov,
        Glock,
        Ingram,
        Ithaca,
        M16,
        M21,
        Makarov,
        Mossberg,
        MP5,
        Remington,
        Winchester,
        AKS74,
        Zastava,
        Colt,
        SigSauer,
        Mosin,
        Tokarev
    }
}
