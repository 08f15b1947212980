/*
 * Classes that JSON text is read into. InitializeRoot holds the start-up settings: the common
 * asset path and one AllModelItem per base model. CharacterAppearanceList holds avatar
 * descriptions. The other roots hold one material, a model's icon lists, its animation list and
 * its face list. Each class is Serializable with public fields, so the field names are the keys of
 * the text, and renaming one stops existing text from filling it.
 */
using System.Collections.Generic;

namespace ObbeLio
{
    [System.Serializable]
    public class InitializeRoot
    {
        public string assetPath;
        /// <summary>
        /// One entry per base model; DataStruct.AllModelInfo is a list of this same type.
        /// </summary>
        public List<AllModelItem> allModel;
    }

    [System.Serializable]
    public class AllModelItem
    {
        public string name;
        public string head;
        public string body;
        /// <summary>
        /// The same six paths that ModelBasicFileValue keeps, relative to
        /// DataStruct.CommonAssetPath.
        /// </summary>
        public ModelBasicFile basicFile;
        public HeadMeshValue headMeshValue;
    }

    [System.Serializable]
    public class ModelBasicFile
    {
        public string basicFaceFile;
        public string basicAnimFile;
        public string skinIndexPath;
        public string basicIconFile;
        public string txtFilePath;
        public string iconFilePath;
    }

    [System.Serializable]
    public class HeadMeshValue
    {
        /// <summary>
        /// The bounds are text here; ModelHeadMeshValue holds the same six as floats in file units.
        /// </summary>
        public string headLeftX;
        public string headRightX;
        public string headTopZ;
        public string headBottomZ;
        public string headFrontY;
        public string headBackY;
    }

    [System.Serializable]
    public class CharacterAppearanceList
    {
        public List<CharacterAppearance> characterlist;
    }

    [System.Serializable]
    public class CharacterAppearance
    {
        /// <summary>
        /// These are the same five pieces that a CharacterStruct keeps beside its scene object.
        /// </summary>
        public BaseModeoItem character;
        public BaseClothMatItem suitdetail;
        public BaseClothMatItem hairdetail;
        public BaseClothMatItem glassdetail;
        public SkinItem skindetail;
    }

    [System.Serializable]
    public class BaseModeoItem
    {
        public string baseModelName;
        public string skinMideoPath;
        public string characterAnimName;
    }

    /// <summary>
    /// For a suit, baseMatConfig is the body-part mask ("111"); for hair and glasses it is the
    /// slash path of the bone the part hangs under.
    /// </summary>
    [System.Serializable]
    public class BaseClothMatItem
    {
        public string baseMatName;
        public string baseMatConfig;
        public string baseMatAnim;
    }

    [System.Serializable]
    public class SkinItem
    {
        public float brightValue;
        public float mopiValue;
    }

    [System.Serializable]
    public class SingleMaterialsRoot
    {
        public BaseClothMatItem materdetail;
    }

    [System.Serializable]
    public class BasicIconRoot
    {
        public List<string> suit_icon;
        public List<string> hairstyle_icon;
        public List<string> gless_icon;
    }

    [System.Serializable]
    public class BasicAnimRoot
    {
        public List<AnimItem> animdetail;
    }

    [System.Serializable]
    public class AnimItem
    {
        public string assetName;
        public string animName;
    }

    [System.Serializable]
    public class BasicFaceRoot
    {
        public List<BaseFaceItem> facedetail;
    }

    [System.Serializable]
    public class BaseFaceItem
    {
        public string faceName;
        public string animName;
    }
}
