using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using BrainEngine;
using BrainEngine.Graphics;
using BrainEngine.BrainEngine2;

namespace BrainEngine.BrainGraphics
{
	/// <summary>
	/// Graphic Device Static Class
	/// </summary>


	public static class GraphicDevice
	{
		#region Variables
		//some effects graphics people like to change
		#region Rendering Overrides
		
		static private BrainRenderingOverrides m_RenderOverrides = new BrainRenderingOverrides();
		public static BrainRenderingOverrides RenderOverrides
		{
			get { return m_RenderOverrides; }
		}
		#endregion
		private static EffectManager m_ShaderManager = null;
		public static EffectManager ShaderManager
		{
			get { return m_ShaderManager; }
		}
		//the renderer handles the effect and sorting of the models
		//and how many drawcalls occur.
		private static Renderer m_Renderer = null;
		public static Renderer Renderer
		{
			get { return m_Renderer; }
		}
		//you can change the color the screen defaults to
		static private Color m_BackBufferColor = Color.White;
		public static Color BackBufferColor
		{
			get { return m_BackBufferColor; }
			set { m_BackBufferColor = value; }
		}
		#region Stats
		public static string FrameStats = "";
		private static double LastStatsUpdateFrames = 0.0f;
		private static double LastStatsUpdateTime = 0.0f;
		#endregion
		#region Device Settings
		/// <summary>
		/// Xna Direct3DDevice.  Can be used for more advance rendering
		/// if need be.
		/// </summary>
		static GraphicsDevice m_Direct3DDevice;
		public static GraphicsDevice Direct3DDevice
		{
			get { return m_Direct3DDevice; }
			set { m_Direct3DDevice = value; }
		}

		static DepthStencilBuffer mDepthStencilBuffer;
		static Viewport mDefaultViewport;
		public static Viewport DefaultViewport
		{
			get { return mDefaultViewport; }
		}

		static bool m_Fullscreen = false;
		/// <summary>
		/// Fullscreen, this is the mode athsentic games will run
		/// in for the full effect.
		/// </summary>
		public static bool Fullscreen
		{
			get { return m_Fullscreen; }
			set { m_Fullscreen = value; }
		}
		//represents the capabilites of the current device
		static GraphicsDeviceCapabilities GraphicsDeviceCapabilities;
		/// <summary>
		/// With no device yet this returns a fresh default PresentationParameters rather than null.
		/// </summary>
		public static PresentationParameters PresentParameters
		{
			get
			{
				if (Direct3DDevice == null)
					return new PresentationParameters();
				return Direct3DDevice.PresentationParameters;
			}
		}
		#endregion
		#region Device Manager
		static ContentManager m_ContentPipeline;
		public static ContentManager ContentPipeline
		{
			get { return m_ContentPipeline; }
		}
		static GraphicsDeviceManager m_DeviceManager;
		public static GraphicsDeviceManager DeviceManager
		{
			get { return m_DeviceManager; }
		}
		#endregion
		#region Used for Storing Shadow Texture
		static SpriteBatch m_ShadowSprite;
		#endregion
		#region Texture Storage


		public static Texture2D WhiteTexture;
		public static Texture2D BlackTexture;
		public static Texture2D DefaultTexture;
		public static BrainMaterial WhiteMaterial;
		#endregion
		#endregion
		#region Class Methods
		public static GraphicsDevice CreateGraphicsDevice(IntPtr control_owner, int client_width, int client_height)
		{
			//settings for the device, back buffer stuff
			PresentationParameters present_params = new PresentationParameters();
			// A 24-bit depth buffer with 8 stencil bits, created automatically with the back
			// buffer.
			present_params.AutoDepthStencilFormat = DepthFormat.Depth24Stencil8;
			present_params.BackBufferCount = 1;

			//backbuffer format
			present_params.BackBufferFormat = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format;
			//backbuffer resolution follows the client area
			present_params.BackBufferWidth = client_width;
			present_params.BackBufferHeight = client_height;
			present_params.PresentationInterval = PresentInterval.Default;
			present_params.SwapEffect = SwapEffect.Discard;
			present_params.EnableAutoDepthStencil = true;
			present_params.IsFullScreen = false;

			// Always a windowed hardware device attached to the given window handle.
			GraphicsDevice gfx = new GraphicsDevice(GraphicsAdapter.DefaultAdapter,
				DeviceType.Hardware,
				control_owner,
				present_params);

			return gfx;
		}
		/// <summary>
		/// Initializes the default display window, defaulting
		/// all the buffers used and default textures.
		/// </summary>
		/// <param name="control_owner">The control owner.</param>
		public static void Initialize(IServiceProvider game_ref, IntPtr control_owner, 
			GraphicsDevice gfx, GraphicsDeviceManager manager)
		{
			#region General

			m_DeviceManager = manager;
			m_Direct3DDevice = gfx;

			//we load xna content using this device manager
			if (game_ref != null)
				m_ContentPipeline = new ContentManager(game_ref);
			
			//in case of users tabbing out it can reset the device
			m_Direct3DDevice.DeviceReset += new EventHandler(m_Direct3DDevice_DeviceReset);
			
			//get params for output
			PresentationParameters present_params = Direct3DDevice.PresentationParameters;
			
			
			//default buffer stuff
			mDepthStencilBuffer = m_Direct3DDevice.DepthStencilBuffer;
			
			//grab out graphics capabilites
			GraphicsDeviceCapabilities = GraphicsAdapter.DefaultAdapter.GetCapabilities(DeviceType.Hardware);

			//We default the output to what the device wants us to do.
			//we only have one viewport so no split-screen opitions in the engine.
			SetDefaultViewport();
			#region Set Defaults
			//Set Default Vertex Declarations.  Used in Effect declaration.
			VertexFormat.Create();
			//we also need all the managers for effects/shaders used
			//for the renderer as well as our own
			m_ShaderManager = new EffectManager();
			//renderer handles all textures, effects, models, buffers
			m_Renderer = new Renderer();
			#endregion


			//setup our defaults
			ResetRenderingParams();
			#region Default Textures
			// Textures load through the content pipeline, so Initialize needs a service provider;
			// without one ContentPipeline stays null and every load returns WhiteTexture.
			WhiteTexture = LoadTextureFromFile(@"Content\Textures\White.tga");
			// WhiteTexture is assigned first because it is the fallback for the loads after it.
			DefaultTexture = LoadTextureFromFile(@"Content\Textures\default.bmp");
			BlackTexture = LoadTextureFromFile(@"Content\Textures\black.tga");


			#endregion
			WhiteMaterial = new BrainMaterial();
			WhiteMaterial.EnableDiffuseTexture(WhiteTexture);
			#endregion

            

			m_ShadowSprite = new SpriteBatch(m_Direct3DDevice);
			//to make sure our viewport is correct lets do one now
			mDefaultViewport = new Viewport();
			// The viewport set here is also stored as DefaultViewport, covering the whole back
			// buffer with depth 0 to 1.
			mDefaultViewport.Height = PresentParameters.BackBufferHeight;
			mDefaultViewport.Width = PresentParameters.BackBufferWidth;
			mDefaultViewport.MinDepth = 0;
			mDefaultViewport.MaxDepth = 1;
			mDefaultViewport.X = 0;
			mDefaultViewport.Y = 0;
			m_Direct3DDevice.Viewport = mDefaultViewport;
		}

		static void m_Direct3DDevice_DeviceReset(object sender, EventArgs e)
		{
			// The reset made the device's depth buffer anew; that is the one to restore from now on.
			mDepthStencilBuffer = m_Direct3DDevice.DepthStencilBuffer;
			ResetRenderingParams();
		}

		public static void SetDefaultViewport()
		{
			Viewport viewport = new Viewport();
			viewport.Height = PresentParameters.BackBufferHeight;
			viewport.Width = PresentParameters.BackBufferWidth;
			viewport.MinDepth = 0;
			viewport.MaxDepth = 1;
			viewport.X = 0;
			viewport.Y = 0;
			m_Direct3DDevice.Viewport = viewport;
		}
		/// <summary>
		/// A null width or height falls back to the back buffer size; the origin is always the
		/// top-left corner.
		/// </summary>
		public static void SetViewport(int? width, int? height)
		{
			Viewport viewport = new Viewport();
			if (height != null)
			{
				viewport.Height = (int)height;
			}
			else
			{
				viewport.Height = Direct3DDevice.PresentationParameters.BackBufferHeight;
			}
			if (width != null)
			{
				viewport.Width = (int)width;
			}
			else
			{
				viewport.Width = Direct3DDevice.PresentationParameters.BackBufferWidth;
			}
			viewport.MinDepth = 0;
			viewport.MaxDepth = 1;
			viewport.X = 0;
			viewport.Y = 0;
			m_Direct3DDevice.Viewport = viewport;
		}

		#region We Reset All States Used in SpriteBatch
		/// <summary>
		/// Restores sampler 0 and the depth, blend and cull states changed when drawing sprites.
		/// </summary>
		public static void ResetSpriteBatchStates()
		{
			m_Direct3DDevice.RenderState.AlphaBlendEnable = false;
			m_Direct3DDevice.RenderState.AlphaTestEnable = false;
			m_Direct3DDevice.RenderState.DepthBufferEnable = true;
			m_Direct3DDevice.RenderState.DepthBufferWriteEnable = true;
			// Clockwise faces are culled, so front faces are counter-clockwise.
			m_Direct3DDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
			m_Direct3DDevice.SamplerStates[0].MagFilter = TextureFilter.Linear;
			m_Direct3DDevice.SamplerStates[0].MinFilter = TextureFilter.Linear;
			m_Direct3DDevice.SamplerStates[0].MipFilter = TextureFilter.Point;
			m_Direct3DDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
			m_Direct3DDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
			m_Direct3DDevice.SamplerStates[0].AddressW = TextureAddressMode.Wrap;
			ResetMipmapLoadBias(0);
		}
		static void ResetMipmapLoadBias(int index)
		{
			// Higher texture quality uses a more negative bias, which picks sharper mip levels:
			// High -1.3, Medium -0.8, anything else -0.2.
			if (BrainRoot.EngineSettings.TextureQuality ==
				BrainEngine.TextureQuality.High)
			{
				m_Direct3DDevice.SamplerStates[index].MipMapLevelOfDetailBias = -1.3f;
			}
			else if (BrainRoot.EngineSettings.TextureQuality ==
				BrainEngine.TextureQuality.Medium)
			{
				m_Direct3DDevice.SamplerStates[index].MipMapLevelOfDetailBias = -0.8f;
			}
			else
			{
				m_Direct3DDevice.SamplerStates[index].MipMapLevelOfDetailBias = -0.2f;
			}
			// Level 0 is the largest mip, so no level is ruled out.
			m_Direct3DDevice.SamplerStates[index].MaxMipLevel = 0;

		}
		#endregion


		#region Restore Depth Stencil Buffer
		/// <summary>
		/// Restores the depth stencil buffer the device was created with.
		/// </summary>
		public static void RestoreDepthStencilBuffer()
		{
			m_Direct3DDevice.DepthStencilBuffer = mDepthStencilBuffer;
		}
		#endregion
		/// <summary>
		/// Resets the rendering params back to the normal defaults.
		/// </summary>
		public static void ResetRenderingParams()
		{
			//reset our basic render state's
			//most things set to null
			for (int i = 0; i < GraphicsDeviceCapabilities.MaxSimultaneousTextures; i++)
				Direct3DDevice.Textures[i] = null;
			// Rendering goes back to the back buffer.
			Direct3DDevice.SetRenderTarget(0, null);
			Direct3DDevice.VertexShader = null;
			Direct3DDevice.PixelShader = null;
			Direct3DDevice.RenderState.AlphaBlendEnable = false;
			Direct3DDevice.RenderState.AlphaTestEnable = false;

			m_Direct3DDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
			m_Direct3DDevice.RenderState.DepthBufferEnable = true;

			// Puts back the creation-time depth buffer in case a render target replaced it.
			Direct3DDevice.DepthStencilBuffer = mDepthStencilBuffer;

			Direct3DDevice.RenderState.DepthBufferEnable = true;
			Direct3DDevice.RenderState.DepthBufferWriteEnable = true;
			for (int i = 0; i < GraphicsDeviceCapabilities.MaxSimultaneousTextures; i++)
			{
				m_Direct3DDevice.SamplerStates[i].MagFilter = TextureFilter.Linear;
				m_Direct3DDevice.SamplerStates[i].MinFilter = TextureFilter.Linear;
				m_Direct3DDevice.SamplerStates[i].MipFilter = TextureFilter.Point;
				m_Direct3DDevice.SamplerStates[i].AddressU = TextureAddressMode.Wrap;
				m_Direct3DDevice.SamplerStates[i].AddressV = TextureAddressMode.Wrap;
				m_Direct3DDevice.SamplerStates[i].AddressW = TextureAddressMode.Wrap;
				ResetMipmapLoadBias(i);
			}

		}
		/// <summary>
		/// Our Camera Class has two matrix
		/// We pass this matrixes the the Graphic Device
		/// </summary>
		/// <param name="view_matrix"></param>
		/// <param name="proj_matrix"></param>
		public static void UpdateMatrices(Matrix view_matrix, Matrix proj_matrix)
		{
			m_View = view_matrix;
			m_Projection = proj_matrix;
			// XNA multiplies row vectors, so view times projection takes world space to clip
			// space.
			m_ViewProjection = m_View * m_Projection;
			// ViewInverse is the camera's world transform, with its position in the translation
			// row.
			m_ViewInverse = Matrix.Invert(m_View);
		}
		/// <summary>
		/// Updates the specified view_matrix.
		/// Has to work switches between 2D and 3D.
		/// </summary>
		/// <param name="view_matrix">The view_matrix.</param>
		/// <param name="proj_matrix">The proj_matrix.</param>
		/// <param name="time">The time.</param>
		public static void Update(Matrix view_matrix, Matrix projection_matrix, BrainTime time)
		{
			// The stored default viewport follows back buffer size changes each frame but is not
			// reapplied to the device here.
			mDefaultViewport.Height = PresentParameters.BackBufferHeight;
			mDefaultViewport.Width = PresentParameters.BackBufferWidth;

			UpdateMatrices(view_matrix, projection_matrix);


			
			// The renderer is updated after the matrices so it reads this frame's view and
			// projection.
			Renderer.Update(time);
			
		}

		static bool m_Wireframe = false;
		public static bool Wireframe
		{
			get { return m_Wireframe; }
			set
			{
				m_Wireframe = value;
				// Sets the device fill mode at once, so the device has to exist when this is
				// assigned.
				if (m_Wireframe == true)
					Direct3DDevice.RenderState.FillMode = FillMode.WireFrame;
				else
					Direct3DDevice.RenderState.FillMode = FillMode.Solid;
			}
		}

		static bool m_DisableAnimations = false;

		public static bool DisableAnimations
		{
			get { return m_DisableAnimations; }
			set { m_DisableAnimations = value; }
		}

		#region Child Access Variables
		static Matrix m_View = Matrix.Identity;
		public static Matrix View { get { return m_View; } }
		static Matrix m_Projection = Matrix.Identity;
		public static Matrix Projection { get { return m_Projection; } }
		static Matrix m_ViewProjection = Matrix.Identity;
		public static Matrix ViewProjection { get { return m_ViewProjection; } }
		static Matrix m_ViewInverse = Matrix.Identity;
		public static Matrix ViewInverse { get { return m_ViewInverse; } }
		#endregion

		/// <summary>
		/// If I write no comments it means you probably shouldnt
		/// mess with this method anyway.
		/// </summary>
		/// <param name="geom"></param>
		/// <param name="shader"></param>
		public static void DrawShadowGeom(Geom geom, BrainEffect shader)
		{
			// The vertex declaration and stride have to match the buffer layout; a geom of any
			// other type draws with whatever declaration is already bound.
			if (geom is Geom3D)
			{
				Direct3DDevice.VertexDeclaration = VertexFormat.Geometry3D.VertexDeclaration;
				Direct3DDevice.Vertices[0].SetSource(geom.VertexBuffer, 0, VertexFormat.Geometry3D.Size);
			}
			if (geom is Geom3DSkinned)
			{
				Direct3DDevice.VertexDeclaration = VertexFormat.M2SkinnedFormat.VertexDeclaration;
				Direct3DDevice.Vertices[0].SetSource(geom.VertexBuffer, 0, VertexFormat.M2SkinnedFormat.Size);
			}
			Direct3DDevice.Indices = geom.IndexBuffer;
			// Parameters are bound before CommitChanges so the shader sees them on this draw call.
			geom.BindParameters(shader, shader.AllSemantics);
			shader.CommitChanges();
			geom.DrawCallParams.Draw();
		}

		#region Texture Creation
		public static Texture2D CreateTexture(
			int width,
			int height,
			TextureUsage usage,
			SurfaceFormat frm)
		{
			Texture2D ret_val = new Texture2D(Direct3DDevice,
				width,
				height,
				0,
				usage,
				frm);
			return ret_val;
		}
		#endregion
		#region Texture Loading
		public static Texture3D LoadVolumeTextureFromFile(string file)
		{
			// Drops the last four characters, assuming a three-letter extension, because the
			// content pipeline loads by asset name.
			string n_file = file.Substring(0, file.Length - 4);
			Texture3D texture = ContentPipeline.Load<Texture3D>(n_file);
			return texture;

		}
		/// <summary>
		/// There are more advanced ways to load a texture into
		/// xna without going through this method.
		/// Supports: .bmp, .jpg, .png, .tga and .dds files
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		public static Texture2D LoadTextureFromFile(string file)
		{
			string n_file = file;
			// Strips a three-letter extension, since content assets are named without one.
			if (file[file.Length-4] == '.')
			{
				//remove extension
				n_file = file.Substring(0, file.Length - 4);
			}
			try
			{
				Texture2D texture = ContentPipeline.Load<Texture2D>(n_file);
				return texture;
			}
			catch (Exception)
			{
				return WhiteTexture;
			}
		}
		#endregion
		#region Buffer Creation
		public static IndexBuffer CreateIndexBuffer(object owner, int byte_size, BufferUsage usage, IndexElementSize type)
		{
			IndexBuffer buffer = new IndexBuffer(Direct3DDevice,
				byte_size,
				usage,
				type);
			return buffer;
		}
		public static IndexBuffer CreateIndexBuffer(object owner, ushort[] index_array)
		{
			IndexBuffer buffer = new IndexBuffer(Direct3DDevice,
				index_array.Length * sizeof(ushort),
				BufferUsage.None,
				IndexElementSize.SixteenBits);
			buffer.SetData<ushort>(index_array);
			return buffer;
		}
		public static VertexBuffer CreateVertexBuffer(object owner, int byte_size, BufferUsage usage)
		{
			VertexBuffer buffer = new VertexBuffer(Direct3DDevice,
				byte_size,
				usage);
			return buffer;
		}
		public static VertexBuffer CreateVertexBuffer(object owner, int byte_size,
			BufferUsage usage, VertexFormat.Geometry3D[] vertices)
		{
			VertexBuffer buffer = new VertexBuffer(Direct3DDevice,
				byte_size,
				usage);
			buffer.SetData<VertexFormat.Geometry3D>(vertices);
			return buffer;
		}
		public static VertexBuffer CreateVertexBuffer(object owner, int byte_size,
			BufferUsage usage, VertexFormat.M2SkinnedFormat[] vertices)
		{
			// This overload sizes the buffer from the vertex type and count, so byte_size is not
			// used.
			VertexBuffer buffer = new VertexBuffer(Direct3DDevice, typeof(VertexFormat.M2SkinnedFormat), vertices.Length, usage);
			buffer.SetData<VertexFormat.M2SkinnedFormat>(vertices);
			return buffer;
		}
		#endregion
		#endregion
	}
}
