namespace Dal.Properties
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Globalization;
	using System.Resources;
	using System.Runtime.CompilerServices;
	
	[DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class Resources
	{
		private static ResourceManager resourceMan;
		
		private static CultureInfo resourceCulture;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Resources()
		{
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (object.ReferenceEquals(Dal.Properties.Resources.resourceMan, null))
				{
					ResourceManager resourceManager = new ResourceManager("Dal.Properties.Resources", typeof(Dal.Properties.Resources).Assembly);
					Dal.Properties.Resources.resourceMan = resourceManager;
				}
				return Dal.Properties.Resources.resourceMan;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Dal.Properties.Resources.resourceCulture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Dal.Properties.Resources.resourceCulture = value;
			}
		}
		
		internal static Bitmap Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject(Lookup.StringLookup.ol99ukmDA(6852), Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap ImageAlt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject(Lookup.StringLookup.ol99ukmDA(10292), Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image0
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("0", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image1
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("1", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("2", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image3
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("3", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image4
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("4", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image5
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("5", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image6
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("6", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image7
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("7", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image8
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("8", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image9
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("9", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
	}
}
