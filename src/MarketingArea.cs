using System.Xml.Linq;
using Norrovia.Management.Common;

namespace Norrovia.Management.Marketing
{
	/// <summary>
	/// MarketingArea class (admin manager navigation area for the Marketing module).
	/// </summary>
	[System.Obsolete("Compatibility mode for 9.3 and less. Use MarketingAreaWithNavigator instead.")]
	public class MarketingArea : IArea
	{

		/// <summary>
		/// Gets the color.
		/// </summary>
		/// <value>The color.</value>
		public string Color { get; set; } = "teal";

		/// <summary>
		/// Gets the image.
		/// </summary>
		/// <value>The image.</value>
		public string Image { get; set; } = "equalizer";

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
        public string Name { get; set; } = "Marketing";

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>The title.</value>
        public string Title { get; set; } = "Marketing";

		/// <summary>
		/// Gets the default action.
		/// </summary>
		/// <value>The default action.</value>
		public string DefaultAction { get; set; } = "/Admin/Module/OMC/Default.aspx?accordionAction=omc()";

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		/// <value>The configuration.</value>
		public XElement Configuration { get; set; }
	}
}
