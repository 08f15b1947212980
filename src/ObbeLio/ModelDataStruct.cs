using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// One avatar: its scene object and the description it was built from.
    /// </summary>
    public class CharacterStruct
    {
        public GameObject CharacterObj;
        public BaseModeoItem baseModeoInfo;
        public BaseClothMatItem suitBaseConfig;
        public BaseClothMatItem hairBaseConfig;
        public BaseClothMatItem glassBaseConfig;
        public SkinItem skinItemConfig;
    }

    /// <summary>
    /// File paths of one base model, relative to DataStruct.CommonAssetPath.
    /// </summary>
    public class ModelBasicFileValue
    {
        public string basicAnimFile;
        public string basicFaceFile;
        public string skinIndexPath;
        public string txtFilePath;
        public string basicIconFile;
        public string iconFilePath;

        public ModelBasicFileValue(string basicAnimFile, string basicFaceFile, string skinIndexPath, string txtFilePath, string basicIconFile, string iconFilePath)
        {
            this.basicAnimFile = basicAnimFile;
            this.basicFaceFile = basicFaceFile;
            this.skinIndexPath = skinIndexPath;
            this.txtFilePath = txtFilePath;
            this.basicIconFile = basicIconFile;
            this.iconFilePath = iconFilePath;
        }
    }

    /// <summary>
    /// Head bounds of a base model in file units (mesh units times DataStruct.IntDivisor).
    /// </summary>
    public class ModelHeadMeshValue
    {
        public float modelHeadBoundLeftX;
        public float modelHeadBoundRightX;
        public float modelHeadBoundTopZ;
        public float modelHeadBoundBottomZ;
        public float modelHeadBoundFrontY;
        public float modelHeadBoundBackY;

        public ModelHeadMeshValue(float leftX, float rightX, float topZ, float bottomZ, float frontY, float backY)
        {
            modelHeadBoundLeftX = leftX;
            modelHeadBoundRightX = rightX;
            modelHeadBoundTopZ = topZ;
            modelHeadBoundBottomZ = bottomZ;
            modelHeadBoundFrontY = frontY;
            modelHeadBoundBackY = backY;
        }
    }

    /// <summary>
    /// Head bounds of one avatar in mesh units. The arguments come in the order the fields are
    /// read, which puts each value on the axis it is compared against.
    /// </summary>
    public class ModelHeadCoordinate
    {
        public float fCurHBBack;
        public float fCurHBBottom;
        public float fCurHBFront;
        public float fCurHBLeft;
        public float fCurHBRight;
        public float fCurHBTop;

        public ModelHeadCoordinate(float fCurHBBack, float fCurHBBottom, float fCurHBFront, float fCurHBLeft, float fCurHBRight, float fCurHBTop)
        {
            this.fCurHBBack = fCurHBBack;
            this.fCurHBBottom = fCurHBBottom;
            this.fCurHBFront = fCurHBFront;
            this.fCurHBLeft = fCurHBLeft;
            this.fCurHBRight = fCurHBRight;
            this.fCurHBTop = fCurHBTop;
        }
    }

    /// <summary>
    /// Where a hair or glasses asset hangs under the avatar.
    /// </summary>
    public class HairGlassVector3Value
    {
        public string parentPath;

        public HairGlassVector3Value(string parentPath)
        {
            this.parentPath = parentPath;
        }
    }

    public class SkinMeshIndexValue
    {
        public string indexName;
        public ushort[] indexList;

        public SkinMeshIndexValue(string indexName, ushort[] indexList)
        {
            this.indexName = indexName;
            this.indexList = indexList;
        }
    }

    /// <summary>
    /// One entry of the model list: the photo it was made from and the model's picture.
    /// </summary>
    public class ModelImageList
    {
        public Texture2D CameraImage;
        public Texture2D ModelImage;
    }
}
