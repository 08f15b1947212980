/*
 * Deforms head meshes with per-vertex morph offsets and drives the morph weights from frame-based
 * face animations. HeadModelSkin stores an unmorphed copy of a renderer's vertices and normals in
 * sourceMeshDic and registers the renderer's shared mesh in workingMeshDic. Both maps are keyed by
 * parent object name, then object name. MorphSkinEvent loads morph offsets and names, and
 * LoadAnimationFaceInfoFile loads animations whose attributes name those morphs.
 * SetAttributeProgress or FaceInfoChange set weights in attributeProgress, and SetMorphs rebuilds
 * vertices from the stored copy plus the weighted offsets, then writes them to the working mesh.
 * LoadVertexPositions and the index-value methods read vertex files and the tables that map file
 * vertex order onto mesh vertex order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Holds all morph, animation and mesh state for the process; callers reach it through
    /// Instance, so the dictionaries and weight array below are shared by every caller.
    /// </summary>
    public class MorphSkinManager
    {
        /// <summary>
        /// One mesh vertex moved by a morph: originalIndex is the mesh vertex index, and position
        /// is the offset added at full weight.
        /// </summary>
        internal class MorphSkinVertex {
            public ushort originalIndex;
            public Vector3 position;
        }

        /// <summary>
        /// Meshes that get rewritten, keyed by parent object name, then object name; HeadModelSkin
        /// stores the renderer's shared mesh here, so writes to these meshes change what is drawn.
        /// </summary>
        public Dictionary<string, Dictionary<string, Mesh>> workingMeshDic = new Dictionary<string, Dictionary<string, Mesh>>();
        /// <summary>
        /// Unmorphed copies of vertices and normals under the same two keys; SetMorphs and
        /// ReSetMorph always start from these, so morph weights never accumulate across calls.
        /// </summary>
        public Dictionary<string, Dictionary<string, Mesh>> sourceMeshDic = new Dictionary<string, Dictionary<string, Mesh>>();


        /// <summary>
        /// Morph name to MorphSkinVertex[]; these are the offsets SetMorphs applies for that morph.
        /// </summary>
        Dictionary<string, Array> m_MorphSkinArray = new Dictionary<string, Array>();
        /// <summary>
        /// One entry per morph-file vertex index, each a space-separated list of mesh vertex
        /// indices that share that offset.
        /// </summary>
        List<string> m_ObjIndexlist = new List<string>();

        /// <summary>
        /// Morph info lines for the current model: element 0 is the morph count, elements 1..count
        /// are the morph names in file order.
        /// </summary>
        List<string> strlist = new List<string>();
        /// <summary>
        /// Morph name to its slot in attributeProgress.
        /// </summary>
        public Dictionary<string, int> m_MorphDict = new Dictionary<string, int>();
        /// <summary>
        /// Morph names in load order, which is the order SetMorphs applies them; static, so it is
        /// shared even outside the singleton.
        /// </summary>
        public static List<string> attributes;
        /// <summary>
        /// Animation description line to its index in _animationsList.
        /// </summary>
        public Dictionary<string, int> m_AnimDic = new Dictionary<string, int>();

        private static MorphSkinManager _instance;
        /// <summary>
        /// Current weight per morph, indexed through m_MorphDict; 0 means the morph is skipped and
        /// 1 applies its full offset.
        /// </summary>
        private float[] attributeProgress;

        public MorphSkinManager() { }
        /// <summary>
        /// Lazily creates the shared instance on first access and returns the same object
        /// afterwards.
        /// </summary>
        public static MorphSkinManager Instance {
            get
            {
                if(_instance == null) {
                    _instance = new MorphSkinManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Loads every morph for one base model from a binary file. Names come from
        /// DataStruct.MorphInfo and the vertex expansion table comes from
        /// DataStruct.SkinObjMainIdx. Each call replaces the previous morph dictionaries, weights
        /// and names, so only the most recently loaded model's morphs stay active. Errors are
        /// logged and swallowed.
        /// </summary>
        public void MorphSkinEvent (string binskinexpressionspath, string baiscModelName)
        {
            try
            {
                if (!Util.FileIsExistence(binskinexpressionspath))
                {
                    Debug.Log("log.LoadMorphInfoFile binskinexpressions path not Exists path=" + binskinexpressionspath);
                    return;
                }

                int nPointsAffected = 0;

                ushort usIndex;
                string[] singlestr;
                float fX = 0.0f;
                float fY = 0.0f;
                float fZ = 0.0f;


                BinaryReader sr = null;

                FileStreamRead fp = new FileStreamRead();

                sr = fp.FileBinaryReader(binskinexpressionspath);
                // Both tables must be registered for the model before this call; a null table
                // closes the file and leaves the earlier morph state untouched.
                m_ObjIndexlist = DataStruct.SkinObjMainIdx[baiscModelName];
                strlist = DataStruct.MorphInfo[baiscModelName];

                if (strlist == null || m_ObjIndexlist == null) {
                    fp.Close();
                    return;
                }

                string line = strlist[0].ToString();
                int morphCount = int.Parse(line);
                // The state is reset only after the early returns, so a missing file or table
                // keeps the morphs that were already loaded.
                m_MorphSkinArray = new Dictionary<string, Array>();
                m_MorphDict = new Dictionary<string, int>();
                attributeProgress = new float[morphCount];
                attributes = new List<string>();

                // The file stores offsets scaled up by this divisor; dividing restores mesh units.
                float intDivisor = DataStruct.IntDivisor;
                for (int nMorph = 0; nMorph < morphCount; nMorph++)
                {
                    line = strlist[nMorph + 1].ToString();
                    // A name that already appears in m_MorphSkinArray earlier in this file is
                    // skipped.
                    if (!m_MorphSkinArray.ContainsKey(line))
                    {
                        // Binary layout per morph: an Int32 point count, then that many records of
                        // an Int16 index followed by three floats.
                        nPointsAffected = sr.ReadInt32();

                        m_MorphDict.Remove(line);
                        m_MorphDict.Add(line, nMorph);
                        attributeProgress[nMorph] = 0.0f;
                        attributes.Remove(line);
                        attributes.Add(line);

                        List<MorphSkinVertex> tempvertexvalue = new List<MorphSkinVertex>(nPointsAffected);
                        for (int nPoint = 0; nPoint < nPointsAffected; nPoint++)
                        {
                            // Reading as Int16 and casting keeps all 16 bits, so indices above
                            // 32767 survive; for example, a stored -1 becomes 65535.
                            usIndex = (ushort)sr.ReadInt16();

                            fX = sr.ReadSingle() / intDivisor;
                            fY = sr.ReadSingle() / intDivisor;
                            fZ = sr.ReadSingle() / intDivisor;

                            // One file index can stand for several mesh vertices, for example at
                            // seams. An entry of "12 57" produces two MorphSkinVertex items with
                            // the same offset, and empty parts from repeated spaces are skipped.
                            singlestr = m_ObjIndexlist[usIndex].Split(' ');
                            for (int t = 0; t < singlestr.Length; t++) {
                                if (singlestr[t] != string.Empty && singlestr[t] != null) {
                                    MorphSkinVertex temp = new MorphSkinVertex();
                                    temp.originalIndex = ushort.Parse(singlestr[t].ToString());
                                    temp.position.x = fX;
                                    temp.position.y = fY;
                                    temp.position.z = fZ;
                                    tempvertexvalue.Add(temp);
                                }
                            }
                            // The array is rebuilt after each point, so once the loop ends the
                            // dictionary holds every expanded vertex for this morph.
                            m_MorphSkinArray.Remove(line);
                            m_MorphSkinArray.Add(line, tempvertexvalue.ToArray());
                        }
                    }
                }
                sr.Close();
                fp.Close();
            }
            catch (Exception ex) {
                Debug.Log("log.SkinMorphEvent err " + ex.Message);
            }

        }

        /// <summary>
        /// One animated attribute: a morph name plus one weight per frame.
        /// </summary>
        internal class AnimationAttrVal
        {
            public string attrName;
            public float[] values;
        }
        /// <summary>
        /// One face animation: its description line, its frame count, and its attributes, each with
        /// frames values.
        /// </summary>
        internal class AnimationDef
        {
            public string description;
            public int frames;
            public int nAttr;
            public AnimationAttrVal[] attrVal;
        }

        List<AnimationDef> _animationsList = new List<AnimationDef>();
        AnimationDef _animationsDef;

        /// <summary>
        /// Static counter that supplies the next m_AnimDic index; with the single instance it
        /// equals the count of _animationsList before each append, so indices line up with list
        /// positions.
        /// </summary>
        static int numAnim = 0;

        /// <summary>
        /// Parses a text animation file and registers it under its first line unless that
        /// description is already known. Layout: description, frame count, attribute count, then
        /// for each attribute its name line followed by one float line per frame. The action runs
        /// after the read whether or not the animation was new; it does not run after an exception
        /// or an early return.
        /// </summary>
        public void LoadAnimationFaceInfoFile(string faceFilePath, string animName, Action action)
        {
            try
            {
                if (string.IsNullOrEmpty(animName))
                {
                    Debug.Log("log.LoadAnimationFaceInfoFile anim name is null anim=" + animName);
                    return;
                }
                if (!Util.FileIsExistence(faceFilePath))
                {
                    Debug.Log("log.LoadAnimationFaceInfoFile anim path not Exists path=" + faceFilePath + " animName=" + animName);
                    return;
                }

                StreamReader sr = null;
                sr = File.OpenText(faceFilePath);
                string line = sr.ReadLine();

                if (!m_AnimDic.ContainsKey(line))
                {
                    Debug.Log(" line=" + line + " numAnim=" + numAnim);
                    m_AnimDic.Remove(line);
                    m_AnimDic.Add(line, numAnim);
                    // Tells AnimatorManager that animName plays this face description, so it can
                    // later pass the description to SetAttributeProgress.
                    AppFacade.Instance.GetManager<AnimatorManager>("AnimatorManager").AddBasicFacelink(animName, line);

                    _animationsDef = new AnimationDef();
                    _animationsDef.description = line;
                    line = sr.ReadLine();
                    _animationsDef.frames = int.Parse(line);
                    line = sr.ReadLine();
                    _animationsDef.nAttr = int.Parse(line);
                    List<AnimationAttrVal> temp = new List<AnimationAttrVal>(_animationsDef.nAttr);
                    for (int na = 0; na < _animationsDef.nAttr; na++)
                    {
                        line = sr.ReadLine();
                        AnimationAttrVal tempval = new AnimationAttrVal();
                        tempval.attrName = line;
                        // For example, frames 30 and nAttr 2 means 2 × (1 + 30) = 62 lines after
                        // the header.
                        tempval.values = new float[_animationsDef.frames];
                        for (int nfrm = 0; nfrm < _animationsDef.frames; nfrm++)
                        {
                            line = sr.ReadLine();
                            tempval.values[nfrm] = float.Parse(line);
                        }
                        temp.Add(tempval);
                    }
                    _animationsDef.attrVal = temp.ToArray();
                    _animationsList.Remove(_animationsDef);
                    _animationsList.Add(_animationsDef);
                    numAnim++;
                }
                sr.Close();
                sr.Dispose();
                action();
            }
            catch (Exception ex)
            {
                Debug.Log("log.LoadAnimationInfoFile error=" + ex.Message);
            }
        }

        /// <summary>
        /// Zeroes all weights and copies the stored unmorphed vertices and normals straight back
        /// into the working mesh, without going through SetMorphs. The object is looked up by its
        /// parent's name, then its own name, and must have been registered with HeadModelSkin.
        /// </summary>
        public void ReSetMorph(GameObject obj) { 
            try {
                if(attributeProgress != null && attributeProgress.Length > 0) {
                    for (int i = 0; i < attributeProgress.Length; i++) {
                        attributeProgress[i] = 0.0f;
                    }
                }
                Dictionary<string, Mesh> dic = new Dictionary<string, Mesh>();
                if (obj != null) {
                    string goobjname = string.Empty;
                    // Accessing parent.name throws for a root object; the catch below logs it.
                    if(sourceMeshDic.ContainsKey(obj.transform.parent.name.ToString())) {
                        dic = sourceMeshDic[obj.transform.parent.name.ToString()];
                    }
                    goobjname = obj.name.ToString();
                    if (dic.ContainsKey(goobjname) && dic[goobjname] != null) {
                        Vector3[] vertices = null;
                        Vector3[] normals = null;
                        vertices = dic[goobjname].vertices;
                        normals = dic[goobjname].normals;
                        // Mesh.vertices and Mesh.normals return copies in Unity, so the stored
                        // source mesh is not aliased to the working mesh.
                        workingMeshDic[obj.transform.parent.name.ToString()][goobjname].vertices = vertices;
                        workingMeshDic[obj.transform.parent.name.ToString()][goobjname].normals = normals;
                    }
                }

            } catch (Exception ex) {
                Debug.Log("log.ReSetMorph err=" + ex.Message);
            }
        }

        /// <summary>
        /// /animatorFaceName="_k/_ku/_y/....."  动作PartName的时候根据需求传进来animatorFaceName
        /// playProgress当前执行的进度0.0f~1.0f
        /// Play fit curveAnimList frame index as frame progress
        /// </summary>
        public void SetAttributeProgress(GameObject go,string animatorFaceName,float playProgress)
        {
            // The weights are cleared first, so morphs this animation does not name return to 0
            // instead of keeping earlier values.
            try {
                if (m_AnimDic.ContainsKey(animatorFaceName))
                {
                    //设置为0
                    SetMorphParamsReSetZero(go);
                    //执行当前的变化
                    int animIndex = m_AnimDic[animatorFaceName];
                    // Attributes that name no loaded morph are ignored.
                    for (int attrIndex = 0; attrIndex < _animationsList[animIndex].nAttr; attrIndex++)
                    {
                        if (m_MorphDict.ContainsKey(_animationsList[animIndex].attrVal[attrIndex].attrName))
                        {
                            int morphIndex = m_MorphDict[_animationsList[animIndex].attrVal[attrIndex].attrName];
                            // Maps progress to a frame and clamps it to the last frame. With 30
                            // frames, 0.5 gives frame 15 and 1.0 gives min(30, 29) = 29, so a
                            // finished animation holds its final pose.
                            int frameIndex = Mathf.Min((int)(_animationsList[animIndex].frames * playProgress), _animationsList[animIndex].frames - 1);
                            attributeProgress[morphIndex] = _animationsList[animIndex].attrVal[attrIndex].values[frameIndex];
                        }
                    }
                    // One rebuild applies the weights for this frame to the mesh.
                    SetMorphs(go);
                }
            } catch (Exception ex) {
                Debug.Log("log.SetAttributeProgress err=" + ex.Message + " animatorFaceName=" + animatorFaceName);
            }
            
        }


        //设置预参数为0
        public void SetMorphParamsReSetZero(GameObject go)
        {
            // Besides clearing the weights, this also calls SetMorphs, so the mesh returns to its
            // unmorphed shape; nothing happens when no morphs have been loaded.
            try
            {
                if (attributeProgress != null && attributeProgress.Length > 0)
                {
                    for (int nsmp = 0; nsmp < attributeProgress.Length; nsmp++)
                    {
                        attributeProgress[nsmp] = 0f;
                    }
                    SetMorphs(go);
                }
            }
            catch (Exception ex) {
                Debug.Log("log.SetMorphParamsReSetZero err=" + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds one object's vertices from the stored unmorphed copy plus, for every morph with
        /// a nonzero weight, weight × offset. It then writes the result and the stored normals to
        /// the working mesh. If obj is null or not registered, goobjname stays empty, no morph is
        /// applied and nothing is written.
        /// </summary>
        public void SetMorphs(GameObject obj) {
            try {
                string goobjname = string.Empty;
                Vector3[] vertices = null;
                Vector3[] tempvertices = null;
                Dictionary<string, Mesh> tempmeshdic = new Dictionary<string, Mesh>();
                Dictionary<string, Mesh> tempsoursemeshdic = new Dictionary<string, Mesh>();
                if (obj != null)
                {
                    if (sourceMeshDic.ContainsKey(obj.transform.parent.name.ToString()))
                    {
                        tempsoursemeshdic = sourceMeshDic[obj.transform.parent.name.ToString()];
                    }
                    goobjname = obj.name.ToString();
                    if (tempsoursemeshdic.ContainsKey(goobjname) && tempsoursemeshdic[goobjname] != null)
                    {
                        Mesh tempmesh = new Mesh();
                        tempmeshdic.Remove(goobjname);
                        tempmeshdic.Add(goobjname, tempmesh);
                        tempmeshdic[goobjname].vertices = tempsoursemeshdic[goobjname].vertices;
                        tempmeshdic[goobjname].normals = tempsoursemeshdic[goobjname].normals;
                        // This is the vertex set written back when no morph has a nonzero weight.
                        vertices = tempmeshdic[goobjname].vertices;
                    }
                }
                if (attributes == null) {
                    return;
                }
                if (tempsoursemeshdic == null) {
                    return;
                }
                for (ushort i = 0; i < attributes.Count; i++)
                {
                    string morphName = attributes[i].ToString();
                    // attributes and m_MorphDict are filled together in MorphSkinEvent, so every
                    // name here has a slot.
                    int attr = m_MorphDict[morphName];
                    if (!Mathf.Approximately(attributeProgress[attr], 0f))
                    {
                        if (tempsoursemeshdic.ContainsKey(goobjname) && goobjname != string.Empty && tempsoursemeshdic[goobjname] != null)
                        {
                            Vector3[] thevertices1 = null;
                            // The first applied morph starts from a fresh copy of the source
                            // vertices; later morphs continue from tempvertices, so offsets add up
                            // across morphs.
                            thevertices1 = tempsoursemeshdic[goobjname].vertices;
                            if (m_MorphSkinArray.ContainsKey(morphName))
                            {
                                Array lineSkin = m_MorphSkinArray[morphName];
                                if (tempvertices != null)
                                {
                                    thevertices1 = tempvertices;
                                }
                                foreach (MorphSkinVertex vp in lineSkin)
                                {
                                    // Example: weight 0.5 and offset (0.02, 0, 0) move the vertex
                                    // by (0.01, 0, 0); a vertex touched by two morphs receives
                                    // both shifts.
                                    thevertices1[vp.originalIndex] += vp.position * attributeProgress[attr];
                                }
                                tempvertices = thevertices1;
                            }
                        }
                    }
                }
                if (obj != null)
                {
                    goobjname = obj.name;
                    if (tempsoursemeshdic.ContainsKey(goobjname) && tempsoursemeshdic[goobjname] != null)
                    {
                        if (tempvertices != null)
                        {
                            vertices = tempvertices;
                        }
                        tempmeshdic[goobjname].vertices = vertices;
                        workingMeshDic[obj.transform.parent.name.ToString()][goobjname].vertices = tempmeshdic[goobjname].vertices;
                        // Normals are reset to the unmorphed values and are not recomputed for the
                        // new shape.
                        workingMeshDic[obj.transform.parent.name.ToString()][goobjname].normals = tempmeshdic[goobjname].normals;
                    }
                }

            } catch (Exception ex) {
                Debug.Log("log.SetMorphs err=" + ex.Message);
            }
        }
        

        static List<SkinMeshIndexValue> MeshIndexValueList = new List<SkinMeshIndexValue>();
        

        /// <summary>
        /// Registers a head renderer under currObjName, which is the parent name that SetMorphs and
        /// ReSetMorph later look up. It replaces any earlier registration. Returns early on a null
        /// renderer or an empty name.
        /// </summary>
        public void HeadModelSkin(SkinnedMeshRenderer smrCurModel,string objname,string currObjName)
        {
            try {
                if (smrCurModel == null){
                    return;
                }
                if (objname == string.Empty || currObjName == string.Empty){
                    return;
                }
                Dictionary<string, Mesh> tempsoursemeshdic = new Dictionary<string, Mesh>();
                Dictionary<string, Mesh> tempworingmeshdic = new Dictionary<string, Mesh>();
                Mesh temp = new Mesh();
                tempsoursemeshdic.Remove(objname);
                tempsoursemeshdic.Add(objname, temp);
                tempworingmeshdic.Remove(objname);
                tempworingmeshdic.Add(objname, temp);
                // The source entry is a separate Mesh holding copies of the current vertices and
                // normals, taken before any morph is applied.
                tempsoursemeshdic[objname].vertices = smrCurModel.sharedMesh.vertices;
                tempsoursemeshdic[objname].normals = smrCurModel.sharedMesh.normals;
                // The working entry becomes the shared mesh itself, replacing the temporary mesh
                // added just above, so morph writes change every renderer that uses this mesh.
                tempworingmeshdic[objname] = smrCurModel.sharedMesh;
                if (tempsoursemeshdic != null) {
                    if (sourceMeshDic.ContainsKey(currObjName))
                    {
                        sourceMeshDic[currObjName] = tempsoursemeshdic;
                    }
                    else
                    {
                        sourceMeshDic.Add(currObjName, tempsoursemeshdic);
                    }
                    if (workingMeshDic.ContainsKey(currObjName))
                    {
                        workingMeshDic[currObjName] = tempworingmeshdic;
                    }
                    else
                    {
                        workingMeshDic.Add(currObjName, tempworingmeshdic);
                    }
                }
            }catch(Exception ex)
            {
                Debug.Log("log.HeadModelSkin err " + ex.Message);
            }
        }

        /// <summary>
        /// Reads a binary vertex file (a 16-bit count, then count × three floats divided by
        /// IntDivisor) and passes the action a copy of the renderer's current vertices. Only for
        /// the SkinU3dMainIdx and TeethUpperU3dMainIdx keys are those vertices replaced from the
        /// file through a remap table. When bol is true, three more raw floats follow and become
        /// the action's vector; otherwise the vector is zero.
        /// </summary>
        public void LoadVertexPositions(string filePath, SkinnedMeshRenderer smr, string keyValue,string basicModelName,bool bol,Action<Vector3,Vector3[]> action)
        {
            try
            {
                if (!Util.FileIsExistence(filePath))
                {
                    Debug.Log("log.LoadVertexPositions filePath not Exists filePath =" + filePath);
                    return;
                }
                BinaryReader br = null;
                FileStreamRead fr = new FileStreamRead();
                br = fr.FileBinaryReader(filePath);
                ushort vertexcount = (ushort)br.ReadInt16();
                Vector3[] thevertices = new Vector3[vertexcount];
                for (int i = 0; i < vertexcount; i++)
                {
                    Vector3 tempvertice;
                    tempvertice.x = br.ReadSingle() / DataStruct.IntDivisor;
                    tempvertice.y = br.ReadSingle() / DataStruct.IntDivisor;
                    tempvertice.z = br.ReadSingle() / DataStruct.IntDivisor;

                    thevertices[i] = tempvertice;
                }
                Vector3[] tempvertices = smr.sharedMesh.vertices;
                string ky = (basicModelName.ToLower() + "_" + keyValue);
                // The suffix comparison is case-sensitive for keyValue; only basicModelName is
                // lowercased, matching how GetSkinMeshIndexValueEvent builds its keys.
                if (ky == (basicModelName.ToLower() + "_SkinU3dMainIdx") || ky == (basicModelName.ToLower() + "_TeethUpperU3dMainIdx"))
                {
                    ushort[] indexValue = null;
                    // The first entry with a matching name wins; if GetSkinMeshIndexValueEvent has
                    // not run for this key, the mesh vertices are passed through unchanged.
                    for (int i = 0; i < MeshIndexValueList.Count; i++)
                    {
                        if (MeshIndexValueList[i].indexName == ky)
                        {
                            indexValue = MeshIndexValueList[i].indexList;
                            break;
                        }
                    }
                    if (indexValue != null)
                    {
                        for (int i = 0; i < tempvertices.Length; i++)
                        {
                            // Mesh vertex i takes file vertex indexValue[i]; for example,
                            // indexValue[0] = 5 copies file vertex 5 into mesh vertex 0.
                            tempvertices[i] = thevertices[indexValue[i]];
                        }
                    }
                }

                Vector3 vectmp = Vector3.zero;
                if (bol == true)
                {
                    float vecx = br.ReadSingle();
                    float vecy = br.ReadSingle();
                    float vecz = br.ReadSingle();
                    vectmp = new Vector3(vecx, vecy, vecz);
                }
                action(vectmp, tempvertices);
                br.Close();
                fr.Close();
            }
            catch (Exception ex)
            {
                Debug.Log("log.LoadVertexPositions err =" + ex.Message + " filePath =" + filePath);
            }
        }

        /// <summary>
        /// Sets one morph to full weight but does not touch the mesh; the change appears on the
        /// next SetMorphs call. Unknown names are ignored.
        /// </summary>
        public void FaceInfoChange(string faceName)
        {
            try
            {
                if (m_MorphDict.ContainsKey(faceName))
                {
                    int attr = m_MorphDict[faceName];
                    attributeProgress[attr] = 1f;
                }
            }
            catch (Exception ex) {
                Debug.Log("log.FaceInfoChange err=" + ex.Message + " faceName=" + faceName);
            }
        }

        /// <summary>
        /// Reads a binary remap table from filePath/keyValue.txt, one 16-bit value per vertex of
        /// workingMesh, and appends it under lowercased model name + "_" + keyValue for
        /// LoadVertexPositions to find. Each call appends a new entry, even for a key that is
        /// already present.
        /// </summary>
        public void GetSkinMeshIndexValueEvent(string filePath, string keyValue,Mesh workingMesh,string basicModelName)
        {
            try
            {
                filePath = filePath + "/" + keyValue + ".txt";
                if (!Util.FileIsExistence(filePath))
                {
                    Debug.Log("log.GetSkinMeshIndexValueEvent path not Exists path=" + filePath);
                    return;
                }

                BinaryReader sr = null;
                FileStreamRead fr = new FileStreamRead();
                sr = fr.FileBinaryReader(filePath);
                // The file must hold at least vertexCount values; a shorter file throws at end of
                // stream and the error is logged.
                ushort[] indexValue = new ushort[workingMesh.vertexCount];
                for (int i = 0; i < indexValue.Length; i++)
                {
                    indexValue[i] = (ushort)sr.ReadInt16();
                }
                sr.Close();
                fr.Close();
                MeshIndexValueList.Add(new SkinMeshIndexValue(basicModelName.ToString().ToLower() + "_" + keyValue, indexValue));
            }
            catch (Exception ex) {
                Debug.Log("log.GetSkinMeshIndexValueEvent err =" + ex.Message + " keyValue=" + keyValue + " workingMesh =" + workingMesh);
            }
        }

        /// <summary>
        /// Reads a text remap table from a fixed local folder, one unsigned integer per line for
        /// each mesh vertex. It registers the table under lowercased type + "_" + keyValue and
        /// writes it out in binary form.
        /// </summary>
        public void GetSkinMeshIndexValueFromTextEvent(string keyValue, Mesh workingMesh,string type)
        {
            try
            {
                string filePath = string.Empty;
                filePath = "C:/Users/devuser/Desktop/SkinMeshIndexValue/male/" + keyValue + ".txt";
                FileInfo fi = new FileInfo(filePath);
                if (!fi.Exists)
                {
                    Debug.Log("log.LoadVertexPositions Error filePath =" + filePath);
                    return;
                }

                StreamReader sr = null;
                sr = File.OpenText(filePath);
                string s;
               
                ushort[] indexValue = new ushort[workingMesh.vertexCount];
                for (int i = 0; i < indexValue.Length; i++)
                {
                    s = sr.ReadLine();
                    indexValue[i] = ushort.Parse(s);
                }
                MeshIndexValueList.Add(new SkinMeshIndexValue(type.ToString().ToLower() + "_" + keyValue, indexValue));
                // The binary copy uses the same two-byte-per-value layout that
                // GetSkinMeshIndexValueEvent reads back with ReadInt16.
                CreateMorphFileBinary(keyValue, indexValue, type);
                sr.Close();
                sr.Dispose();

            }
            catch (Exception ex) {
                Debug.Log("log.GetSkinMeshIndexValueFromTextEvent err =" + ex.Message + "keyValue=" + keyValue + " workingMesh =" + workingMesh);
            }
        }

        /// <summary>
        /// Writes each index as a two-byte unsigned value to a file in a fixed local folder;
        /// FileMode.Create overwrites any existing file with that name.
        /// </summary>
        private void CreateMorphFileBinary(string fileName, ushort[] indexValue, string type)
        {
            try
            {
                string filePath = string.Empty;
                filePath = "C:/Users/devuser/Desktop/SkinMeshIndexValue/bodyBin/" + fileName + ".txt";

                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                BinaryWriter sw = new BinaryWriter(fs);
                for (ushort i = 0; i < indexValue.Length; i++)
                {
                    sw.Write(indexValue[i]);
                }
                sw.Close();
                fs.Close();

            }
            catch (Exception ex) {
                Debug.Log("log.CreateMorphFileBinary " + fileName + " err " + ex.Message);
            }
        }

    }
}
