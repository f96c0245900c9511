/*
 * Describes how a surface is drawn: texture paths, the textures loaded from them, and render-state
 * flags for blending, alpha test and depth. Data arrives either from a token stream in Read or
 * from XML attributes in ReadFromXmlEdFile, and WriteToXmlEdFile writes the XML form.
 * OnDeserialize turns the stored paths into textures, and quality settings can keep normal and
 * specular maps from loading. During drawing, BindParameters sends textures to an effect, and
 * BindProperties and UnbindProperties must bracket the draw call so that the device states they
 * change are set back afterwards.
 */
using System;
using System.Xml.Serialization;
using BrainEngine.BrainGraphics;
using BrainEngine.BrainEngine2;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace BrainEngine.Graphics
{
    /// <summary>
    /// Paths are plain serializable strings, while the texture properties carry XmlIgnore, so a
    /// serialized material holds only paths and needs OnDeserialize to get its textures back.
    /// </summary>
    public class BrainMaterial : IDisposable 
    {

        /// <summary>
        /// Material name
        /// </summary>
        private string m_Name;
        /// <summary>
        /// Set from the name token in Read; WriteToXmlEdFile does not write it.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Material diffuse layer texture path
        /// </summary>
        private string m_DiffuseTexturePath;
        /// <summary>
        /// Material diffuse layer texture path
        /// </summary>
        public string DiffuseTexturePath
        {
            // Setting the path does not load a texture; EnableDiffuseTexture or OnDeserialize does
            // that.
            get { return m_DiffuseTexturePath; }
            set { m_DiffuseTexturePath = value; }
        }

        /// <summary>
        /// Material diffuse layer texture
        /// </summary>
        private Texture2D m_DiffuseTexture = null;
        /// <summary>
        /// Material diffuse layer texture
        /// </summary>
        [XmlIgnore]
        public Texture2D DiffuseTexture
        {
            // Read-only here; the EnableDiffuseTexture overloads are the way to change it.
            get { return m_DiffuseTexture; }
        }


        /// <summary>
        /// texture pat of terrain diffuse layers
        /// </summary>
        private Texture2D[] m_TerrainTextures = null;
        /// <summary>
        /// texture pat of terrain diffuse layers
        /// </summary>
        [XmlIgnore]
        public Texture2D[] TerrainTextures
        {
            // Filled by OnDeserialize with one texture per path, in path order; BindParameters
            // reads indexes 0 to 3.
            get { return m_TerrainTextures; }
        }
        /// <summary>
        /// texture pat of terrain diffuse layers
        /// </summary>
        private string[] m_TerrainTexturePaths = null;
        /// <summary>
        /// texture pat of terrain diffuse layers
        /// </summary>
        public string[] TerrainTexturePaths
        {
            // The length of this array decides the length of TerrainTextures when OnDeserialize
            // rebuilds it.
            get { return m_TerrainTexturePaths; }
            set { m_TerrainTexturePaths = value; }
        }

        /// <summary>
        /// texture pats of terrain normals
        /// </summary>
        private Texture2D[] m_TerrainNormals = null;
        /// <summary>
        /// texture pats of terrain normals
        /// </summary>
        [XmlIgnore]
        public Texture2D[] TerrainNormals
        {
            // Loaded only at high shader quality, so at lower quality this can stay null.
            get { return m_TerrainNormals; }
        }

        /// <summary>
        /// texture pats of terrain normals
        /// </summary>
        private string[] m_TerrainNormalPaths = null;
        /// <summary>
        /// texture pats of terrain normals
        /// </summary>
        public string[] TerrainNormalPaths
        {
            get { return m_TerrainNormalPaths; }
            set { m_TerrainNormalPaths = value; }
        }

        /// <summary>
        /// texture path of terrain diffuse alpha layer
        /// </summary>
        private string m_TerrainAlpaTexturePath;
        /// <summary>
        /// texture path of terrain diffuse alpha layer
        /// </summary>
        public string TerrainAlpaTexturePath
        {
            get { return m_TerrainAlpaTexturePath; }
            set { m_TerrainAlpaTexturePath = value; }
        }

        /// <summary>
        /// texture of terrain diffuse alpha layer
        /// </summary>
        private Texture2D m_TerrainAlphaTexture = null;
        /// <summary>
        /// texture of terrain diffuse alpha layer
        /// </summary>
        [XmlIgnore]
        public Texture2D TerrainAlphaTexture
        {
            get { return m_TerrainAlphaTexture; }
        }

        /// <summary>
        /// specular texture path
        /// </summary>
        private string m_SpecularTexturePath = null;
        /// <summary>
        /// specular texture path
        /// </summary>
        public string SpecularTexturePath
        {
            get { return m_SpecularTexturePath; }
            set { m_SpecularTexturePath = value; }
        }

        /// <summary>
        /// specular texture
        /// </summary>
        private Texture2D m_SpecularTexture = null;
        /// <summary>
        /// specular texture
        /// </summary>
        [XmlIgnore]
        public Texture2D SpecularTexture
        {
            // Unlike the diffuse texture, this has a public setter, and setting it does not change
            // SpecularTexturePath.
            get { return m_SpecularTexture; }
            set { m_SpecularTexture = value; }
        }

        /// <summary>
        /// normal texture path
        /// </summary>
        private string m_NormalTexturePath = null;
        /// <summary>
        /// normal texture path
        /// </summary>
        public string NormalTexturePath
        {
            get { return m_NormalTexturePath; }
            set { m_NormalTexturePath = value; }
        }

        /// <summary>
        /// normal texture
        /// </summary>
        private Texture2D m_NormalTexture = null;
        /// <summary>
        /// normal texture
        /// </summary>
        [XmlIgnore]
        public Texture2D NormalTexture
        {
            get { return m_NormalTexture; }
            set { m_NormalTexture = value; }
        }

        /// <summary>
        /// material alpha blending flag
        /// </summary>
        private bool m_AlphaBlending;
        /// <summary>
        /// material alpha blending flag
        /// </summary>
        public bool AlphaBlending
        {
            // BindProperties turns on device blending only when this is true, and UnbindProperties
            // turns it off again only when this is true.
            get { return m_AlphaBlending; }
            set { m_AlphaBlending = value; }
        }

        /// <summary>
        /// default value for m_SourceBlending member (is D3DBLEND_SRCALPHA)
        /// </summary>
        private Blend m_SourceBlending = Blend.SourceAlpha;
        /// <summary>
        /// source blend for alpha blending
        /// </summary>
        public Blend SourceBlending
        {
            // Has an effect only while AlphaBlending is true; otherwise BindProperties never reads
            // it.
            get { return m_SourceBlending; }
            set { m_SourceBlending = value; }
        }

        /// <summary>
        /// default value for m_DestinationBlending member (is D3DBLEND_INVSRCALPHA )
        /// </summary>
        private Blend m_DestinationBlending = Blend.InverseSourceAlpha;
        /// <summary>
        /// destination blend for alpha blending
        /// </summary>
        public Blend DestinationBlending
        {
            get { return m_DestinationBlending; }
            set { m_DestinationBlending = value; }
        }

        /// <summary>
        /// default value for m_AlphaTestCompare member (is D3DCMP_GREATEREQUAL)
        /// </summary>
        private CompareFunction m_AlphaTestCompare = CompareFunction.GreaterEqual;
        /// <summary>
        /// compare function for alpha test
        /// </summary>
        public CompareFunction AlphaTestCompare
        {
            // Has an effect only while AlphaTest is true, together with AlphaTestRef.
            get { return m_AlphaTestCompare; }
            set { m_AlphaTestCompare = value; }
        }

        /// <summary>
        /// Alpha test reference value
        /// </summary>
        private int m_AlphaTestRef;
        /// <summary>
        /// Alpha test reference value
        /// </summary>
        public int AlphaTestRef
        {
            // Passed straight to the device's reference alpha; Read takes it as a raw Int32 and
            // the XML path uses Int32.Parse.
            get { return m_AlphaTestRef; }
            set { m_AlphaTestRef = value; }
        }

        /// <summary>
        /// Apha test enable flag
        /// </summary>
        private bool m_AlphaTest;
        /// <summary>
        /// Apha test enable flag
        /// </summary>
        public bool AlphaTest
        {
            get { return m_AlphaTest; }
            set { m_AlphaTest = value; }
        }

        /// <summary>
        /// z-buffer wirte disable flag
        /// </summary>
        private bool m_NoZWrite;
        /// <summary>
        /// z-buffer wirte disable flag
        /// </summary>
        public bool NoZWrite
        {
            // When true, BindProperties turns off depth writes and UnbindProperties turns them
            // back on; depth testing still runs.
            get { return m_NoZWrite; }
            set { m_NoZWrite = value; }
        }

        /// <summary>
        /// z-buffer discard (read and write) flag
        /// </summary>
        private bool m_NoZBuffer;
        /// <summary>
        /// z-buffer discard (read and write) flag
        /// </summary>
        public bool NoZBuffer
        {
            // When true, depth testing is turned off for the draw, which covers both reading and
            // writing the depth buffer.
            get { return m_NoZBuffer; }
            set { m_NoZBuffer = value; }
        }

        #region IDisposable Members

 
        /// <summary>
        /// Releases nothing, and the textures loaded by this class are not disposed here.
        /// </summary>
        public void Dispose()
        {

        }


        #endregion


        /// <summary>
        /// Loads a texture for each stored path; Read calls this at its end, and other callers need
        /// it after setting paths. The diffuse map, terrain alpha map and terrain diffuse layers
        /// load at any quality, while normal, specular and terrain normal maps load only at high
        /// quality.
        /// </summary>
        public void OnDeserialize()
        {
            if (m_DiffuseTexturePath != null)
            {
                // Goes through EnableDiffuseTexture, which stores the same path again and loads
                // it.
                this.EnableDiffuseTexture(m_DiffuseTexturePath);
            }

            

            // At lower quality, normal and specular textures stay as they were even when their
            // paths are set.
            if (BrainRoot.EngineSettings.ShaderQuality == ShaderQuality.High)
            {
                if (m_NormalTexturePath != null)
                {
                    m_NormalTexture = GraphicDevice.LoadTextureFromFile(m_NormalTexturePath);
                }

                if (m_SpecularTexturePath != null)
                {
                    m_SpecularTexture = GraphicDevice.LoadTextureFromFile(m_SpecularTexturePath);
                }
            }

            if (m_TerrainAlpaTexturePath != null)
            {
                m_TerrainAlphaTexture = GraphicDevice.LoadTextureFromFile(m_TerrainAlpaTexturePath);
            }

            if (m_TerrainTexturePaths != null)
            {
                // Replaces any array Read created, so the texture count always equals the path
                // count; four paths give textures 0 to 3, which match the four terrain slots in
                // BindParameters.
                m_TerrainTextures = new Texture2D[m_TerrainTexturePaths.Length];

                for (int i = 0; i < m_TerrainTextures.Length; i++)
                {
                    string s = m_TerrainTexturePaths[i];
                    m_TerrainTextures[i] = GraphicDevice.LoadTextureFromFile(s);
                }
            }

            // Terrain normals follow the same quality rule as the single normal map.
            if (BrainRoot.EngineSettings.ShaderQuality == ShaderQuality.High && m_TerrainNormalPaths != null)
            {
                m_TerrainNormals = new Texture2D[m_TerrainNormalPaths.Length];

                for (int i = 0; i < m_TerrainNormalPaths.Length; i++)
                {
                    m_TerrainNormals[i] = GraphicDevice.LoadTextureFromFile(m_TerrainNormalPaths[i]);
                }
            }
        }

        /// <summary>
        /// Enables alpha blending.
        /// </summary>
        /// <param name="source_blend">source blend</param>
        /// <param name="dest_blend">destination blend</param>
        public void EnableAlphaBlending(Blend source_blend, Blend dest_blend)
        {
            // Both blend factors are stored together because BindProperties reads them as a pair
            // once the flag is set.
            m_SourceBlending = source_blend;
            m_DestinationBlending = dest_blend;
            m_AlphaBlending = true;
        }

        /// <summary>
        /// Enables diffuse layer texture.
        /// </summary>
        /// <param name="image_file_name">image file name</param>
        public void EnableDiffuseTexture(string image_file_name)
        {
            // The path is stored even when it is null; in that case the path is cleared but any
            // texture already loaded stays in place.
            m_DiffuseTexturePath = image_file_name;

            if (image_file_name != null)
            {
                m_DiffuseTexture = GraphicDevice.LoadTextureFromFile(image_file_name);
            }
        }

        /// <summary>
        /// Unlike the diffuse overload, this does not record a path, and a null name leaves the
        /// current normal texture unchanged.
        /// </summary>
        public void EnableNormalTexture(string image_file_name)
        {
            if (image_file_name != null)
            {
                m_NormalTexture = GraphicDevice.LoadTextureFromFile(image_file_name);
            }
        }


        /// <summary>
        /// Only the texture changes; DiffuseTexturePath keeps its old value, so WriteToXmlEdFile
        /// still writes the earlier path.
        /// </summary>
        public void EnableDiffuseTexture(Texture2D texture)
        {
            m_DiffuseTexture = texture;
        }

        /// <summary>
        /// Loads without recording a path, and a null name leaves the current specular texture
        /// unchanged.
        /// </summary>
        public void EnableSpecularTexture(string image_file_name)
        {
            if (image_file_name != null)
            {
                m_SpecularTexture = GraphicDevice.LoadTextureFromFile(image_file_name);
            }
        }
        /// <summary>
        /// Assigns directly, so passing null clears the specular texture.
        /// </summary>
        public void EnableSpecularTexture(Texture2D texture)
        {
            m_SpecularTexture = texture;
        }

        /// <summary>
        /// Assigns directly, so passing null clears the normal texture.
        /// </summary>
        public void EnableNormalTexture(Texture2D texture)
        {
                m_NormalTexture = texture;
        }


        /// <summary>
        /// Enables alpha test.
        /// </summary>
        /// <param name="compare">test compare operand</param>
        /// <param name="alpha_ref">reference alpha value</param>
        public void EnableAlphaTest(CompareFunction compare, int alpha_ref)
        {
            // The compare function and reference value are stored first; BindProperties reads all
            // three only when the flag is true.
            m_AlphaTestCompare = compare;
            m_AlphaTestRef = alpha_ref;
            m_AlphaTest = true;
        }

        public void Update(float elapsed_time, float elapsed_time_start)
        {

        }

        /// <summary>
        /// Changes only the device states whose flags are set, and leaves every other state as
        /// earlier draws left it. Call this before drawing with the material, and call
        /// UnbindProperties afterwards.
        /// </summary>
        public void BindProperties()
        {
            if (this.AlphaBlending == true)
            {
                GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = true;
                GraphicDevice.Direct3DDevice.RenderState.SourceBlend = this.SourceBlending;
                GraphicDevice.Direct3DDevice.RenderState.DestinationBlend = this.DestinationBlending;
            }

            if (this.AlphaTest == true)
            {
                GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = true;
                GraphicDevice.Direct3DDevice.RenderState.AlphaFunction = this.AlphaTestCompare;
                GraphicDevice.Direct3DDevice.RenderState.ReferenceAlpha = this.AlphaTestRef;
            }

            if (this.NoZWrite == true)
            {
                GraphicDevice.Direct3DDevice.RenderState.DepthBufferWriteEnable = false;
            }

            if (this.NoZBuffer == true)
            {
                GraphicDevice.Direct3DDevice.RenderState.DepthBufferEnable = false;
            }
        }

        /// <summary>
        /// Undoes only the states BindProperties changed, using fixed values: blending and alpha
        /// test go off, and depth writes and testing go on. The flags must not change between the
        /// two calls, or a state turned on by BindProperties stays on.
        /// </summary>
        public void UnbindProperties()
        {
            if (this.AlphaBlending == true)
            {
                GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = false;
            }

            if (this.AlphaTest == true)
            {
                GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = false;
            }

            if (this.NoZWrite == true)
            {
                GraphicDevice.Direct3DDevice.RenderState.DepthBufferWriteEnable = true;
            }

            if (this.NoZBuffer == true)
            {
                GraphicDevice.Direct3DDevice.RenderState.DepthBufferEnable = true;
            }
        }



        /// <summary>
        /// Reads attributes by exact, case-sensitive name in any order; unknown names are ignored
        /// and missing ones keep their current values. Only the diffuse path is stored here, with
        /// no texture loaded. Boolean.Parse accepts the True and False that WriteToXmlEdFile
        /// writes, and throws on any other text.
        /// </summary>
        public void ReadFromXmlEdFile(BrainXmlReader xmlfile, XmlElement element)
        {

            for (int i = 0; i < element.Attributes.Count; i++)
            {
                // attributes are in no particular order, so we have to resolve them like this

                if (element.Attributes[i].Name == "DiffuseTexture")
                {
                    m_DiffuseTexturePath = element.Attributes[i].Value;
                }


                // here we add our properties

                if (element.Attributes[i].Name == "AlphaBlend")
                {
                    m_AlphaBlending = System.Boolean.Parse(element.Attributes[i].Value);
                }

                // The lower-case b in this name must match the name WriteToXmlEdFile writes, or
                // the value is silently ignored.
                if (element.Attributes[i].Name == "Sourceblend")
                {
            
                    this.SourceBlending = BrainXmlReader.GetBlend(element.Attributes[i].Value);
                }

                if (element.Attributes[i].Name == "Destinationblend")
                {
                    this.DestinationBlending = BrainXmlReader.GetBlend(element.Attributes[i].Value);
                }

                if (element.Attributes[i].Name == "NoZBuffer")
                {
                    this.NoZBuffer = System.Boolean.Parse(element.Attributes[i].Value);
                }

                if (element.Attributes[i].Name == "NoZWrite")
                {
                    m_NoZWrite = System.Boolean.Parse(element.Attributes[i].Value);
                }

                if (element.Attributes[i].Name == "AlphaTest")
                {
                    m_AlphaTest = System.Boolean.Parse(element.Attributes[i].Value);
                }

                if (element.Attributes[i].Name == "AlphaTestCompare")
                {
                    // The text is turned into a compare function by BrainXmlReader, to match the
                    // enum name WriteToXmlEdFile writes.
                    this.AlphaTestCompare = BrainXmlReader.GetAlphaCompare(element.Attributes[i].Value);
                }

                if (element.Attributes[i].Name == "AlphaTestRef")
                {
                    // Int32.Parse throws a FormatException for text that is not a whole number.
                    this.AlphaTestRef = System.Int32.Parse(element.Attributes[i].Value);
                }
            }
        }

        /// <summary>
        /// Writes one Material node. The diffuse path is written only when it is set, while every
        /// blend, alpha-test and depth attribute is always written. Name, normal, specular and
        /// terrain data are not written, so a round trip through XML keeps only these values.
        /// </summary>
        public void WriteToXmlEdFile(BrainXmlWriter xmlfile)
        {
            xmlfile.StartNode("Material");

            if (m_DiffuseTexturePath != null)
            {
                xmlfile.WriteAttribute("DiffuseTexture", m_DiffuseTexturePath);
            }


            // here we add our properties

            xmlfile.WriteAttribute("AlphaBlend", this.m_AlphaBlending.ToString());
            // Enum values are written by member name, for example SourceAlpha, and read back
            // through BrainXmlReader.GetBlend.
            xmlfile.WriteAttribute("Sourceblend", this.m_SourceBlending.ToString());
		    xmlfile.WriteAttribute("Destinationblend", this.m_DestinationBlending.ToString());
		    xmlfile.WriteAttribute("AlphaTest", this.m_AlphaTest.ToString());
		    xmlfile.WriteAttribute("AlphaTestCompare", this.m_AlphaTestCompare.ToString());
		    xmlfile.WriteAttribute("AlphaTestRef", this.m_AlphaTestRef.ToString());
		    xmlfile.WriteAttribute("NoZBuffer", this.m_NoZBuffer.ToString());
            xmlfile.WriteAttribute("NoZWrite", this.m_NoZWrite.ToString());

            // Closes the node opened by StartNode, so the two calls must stay paired.
            xmlfile.CloseNode();
        }

   
    



        #region ContentReader methods

        /// <summary>
        /// Reads string tokens until the material end token. Each begin token is followed by its
        /// payload in a fixed order, and other tokens are read and skipped. All paths are stored
        /// first and loaded once at the end by OnDeserialize.
        /// </summary>
        public virtual void Read(ContentReader reader)
        {
            string token = null;

            do
            {
                token = reader.ReadString();

                if (token == "TOKEN_NAME_BEGIN")
                {
                    m_Name = reader.ReadString();
                }

                if (token == "TOKEN_DIFFUSE_TEXTURE_BEGIN")
                {
                    m_DiffuseTexturePath = reader.ReadString();
                }


                if (token == "TOKEN_NORMAL_TEXTURE_BEGIN")
                {
                    m_NormalTexturePath = reader.ReadString();
                }

                if (token == "TOKEN_SPECULAR_TEXTURE_BEGIN")
                {
                    m_SpecularTexturePath = reader.ReadString();
                }

                if (token == "TOKEN_TERRAIN_ALPHA_BEGIN")
                {
                    m_TerrainAlpaTexturePath = reader.ReadString();
                }

                if (token == "TOKEN_TERRAIN_DIFFUSE_BEGIN")
                {
                    // A count comes before the strings; a count of 4 is followed by exactly four
                    // path strings.
                    int length = reader.ReadInt32();

                    m_TerrainTexturePaths = new string[length];
                    // Holds only a slot count for now; OnDeserialize replaces it with loaded
                    // textures.
                    m_TerrainTextures = new Texture2D[length];

                    for (int i = 0; i < length; i++)
                    {
                        m_TerrainTexturePaths[i] = reader.ReadString();
                    }
                }

                if (token == "TOKEN_TERRAIN_NORMALS_BEGIN")
                {
                    int length = reader.ReadInt32();

                    m_TerrainNormalPaths = new string[length];

                    // The texture array is created only at high quality, to match OnDeserialize,
                    // which loads terrain normals only then.
                    if (BrainRoot.EngineSettings.ShaderQuality == ShaderQuality.High)
                    {
                        m_TerrainNormals = new Texture2D[length];
                    }

                    // The paths are read at any quality, so the stream position reaches the next
                    // token.
                    for (int i = 0; i < length; i++)
                    {
                        m_TerrainNormalPaths[i] = reader.ReadString();
                    }
                }

                // The payload is a bool followed by two Int32 values, cast directly to Blend; a
                // value outside the enum is stored unchecked.
                if (token == "TOKEN_ALPHABLEND_BEGIN")
                {
                    m_AlphaBlending = reader.ReadBoolean();
                    m_SourceBlending = (Blend)reader.ReadInt32();
                    m_DestinationBlending = (Blend)reader.ReadInt32();
                }

                // The payload is a bool, a compare function as Int32, and the reference alpha, in
                // that order.
                if (token == "TOKEN_ALPHATEST_BEGIN")
                {
                    m_AlphaTest = reader.ReadBoolean();
                    m_AlphaTestCompare = (CompareFunction)reader.ReadInt32();
                    m_AlphaTestRef = reader.ReadInt32();
                }

                // NoZBuffer comes before NoZWrite in the stream.
                if (token == "TOKEN_ZBUFFER_BEGIN")
                {
                    m_NoZBuffer = reader.ReadBoolean();
                    m_NoZWrite = reader.ReadBoolean();
                }

            } while (token != "TOKEN_BRAINMATERIAL_END");

            // Runs after the loop, so every path is known before any texture loads.
            OnDeserialize();
        }



           #endregion



        /// <summary>
        /// Walks the effect's material semantics; each ID picks the value and each Index picks the
        /// effect parameter, and IDs not listed are ignored. When an effect asks for terrain slots,
        /// the matching arrays must already hold at least four entries, so terrain normals need
        /// high quality.
        /// </summary>
        public void BindParameters(BrainEffect effect)
        {
            for (int j = 0; j < effect.MaterialSemantics.Length; j++)
            {
                switch (effect.MaterialSemantics[j].ID)
                {
                    case BrainEffectSemanticID.DiffuseTexture:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(this.DiffuseTexture);
                        break;
                    case BrainEffectSemanticID.TerrainDiffuseTexture0:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(m_TerrainTextures[0]);
                        break;

                    case BrainEffectSemanticID.TerrainDiffuseTexture1:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(m_TerrainTextures[1]);
                        break;

                    case BrainEffectSemanticID.TerrainDiffuseTexture2:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(m_TerrainTextures[2]);
                        break;

                    case BrainEffectSemanticID.TerrainDiffuseTexture3:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(m_TerrainTextures[3]);
                        break;

                    case BrainEffectSemanticID.TerrainNormalTexture0:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(m_TerrainNormals[0]);
                        break;

                    case BrainEffectSemanticID.TerrainNormalTexture1:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(m_TerrainNormals[1]);
                        break;

                    case BrainEffectSemanticID.TerrainNormalTexture2:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(m_TerrainNormals[2]);
                        break;

                    case BrainEffectSemanticID.TerrainNormalTexture3:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(m_TerrainNormals[3]);
                        break;

                    case BrainEffectSemanticID.TerrainDiffuseAlphaLayer:
                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(m_TerrainAlphaTexture);
                        break;

                    case BrainEffectSemanticID.SpecularTexture:

                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(this.SpecularTexture);
                        break;

                    case BrainEffectSemanticID.NormalTexture:

                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(this.NormalTexture);
                        break;



                    // This texture comes from the renderer, not from the material, so any material
                    // bound to a particle effect provides it.
                    case BrainEffectSemanticID.ParticleFrameBufferTexture:

                        effect.Parameters[effect.MaterialSemantics[j].Index].SetValue(GraphicDevice.Renderer.ParticleFramebufferTexture);
                        break;
                }
            }
        }
    }
}
