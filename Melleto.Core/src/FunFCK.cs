/*
 * Builds the HTML that embeds an FCKeditor instance: a hidden field with the HTML-encoded content,
 * a hidden config field that points the editor's browse and upload features at site handlers, and
 * an iframe that loads the editor page.
 */
namespace Melleto.Core
{
	/// <summary>FCK操作技术类库(Melleto.Core.FunFCK)</summary>
	public class FunFCK
	{
		/// <summary>FCK调用.</summary>
		/// <param name="strName">编辑器名称.</param>
		/// <param name="strWidth">宽度.</param>
		/// <param name="strHeight">高度.</param>
		/// <param name="strValue">编辑器内容.</param>
		/// <param name="strConfig">状态参数.</param>
		public string Make(string strName, string strWidth, string strHeight, string strValue, string strConfig)
		{
			// The name {0} is the field id and the prefix of the ___Config and ___Frame ids. The
			// escapes %3D and %26 keep each handler query inside one config value. strConfig {6}
			// sets the allowed upload extensions for links, images and media.
			return string.Format("<input type=\"hidden\" id=\"{0}\" name=\"{0}\" value=\"{1}\" /><input type=\"hidden\" id=\"{0}___Config\" value=\"SmilesPath={4}Client/Smiles/&LinkBrowserURL={5}Service.ashx?act%3DGetATT&ImageBrowserURL={5}Service.ashx?act%3DGetATT%26nat%3D1&MediaBrowserURL={5}Service.ashx?act%3DGetATT%26nat%3D2&LinkUploadURL={5}Service.ashx?act%3DSetATT&ImageUploadURL={5}Service.ashx?act%3DSetATT&MediaUploadURL={5}Service.ashx?act%3DSetATT&RestoreList={5}Control.ashx?act%3DRestab&LinkUploadAllowedExtensions={6}&ImageUploadAllowedExtensions={6}&MediaUploadAllowedExtensions={6}\" style=\"display:none\" /><iframe id=\"{0}___Frame\" src=\"{5}Editor/fckeditor.html?InstanceName={0}\" width=\"{2}\" height=\"{3}\" frameborder=\"no\" scrolling=\"no\"></iframe>",
				strName, SiteFun.HtmlEncode(strValue), strWidth, strHeight, SiteDat.Neturl, SiteDat.Relurl, strConfig);
		}
	}
}
