namespace Dal.Properties
{
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Globalization;
	using System.Resources;
	
	[DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class Resources
	{
		private static ResourceManager resourceMan;
		
		private static CultureInfo resourceCulture;
		
		internal Resources()
		{
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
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
			get
			{
				return Dal.Properties.Resources.resourceCulture;
			}
			set
			{
				Dal.Properties.Resources.resourceCulture = value;
			}
		}
		
		internal static Bitmap Image
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject(Lookup.StringLookup.ol99ukmDA(6852), Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap ImageAlt
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject(Lookup.StringLookup.ol99ukmDA(10292), Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image0
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("0", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image1
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("1", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image2
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("2", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image3
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("3", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image4
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("4", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image5
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("5", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image6
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("6", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image7
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("7", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image8
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("8", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
		
		internal static Bitmap Image9
		{
			get
			{
				object @object = Dal.Properties.Resources.ResourceManager.GetObject("9", Dal.Properties.Resources.resourceCulture);
				return (Bitmap)@object;
			}
		}
	}
}
