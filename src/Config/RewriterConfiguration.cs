using System.Data;

namespace URLRewriter.Config
{
	/// <summary>
	/// 经过系统处理后的系统Url设置
	/// </summary>
	public class RewriterConfiguration
	{
		/// <summary>
		/// 从MODURLDB数据库读取启用的Url重写规则
		/// </summary>
		public RewriterConfiguration()
		{
			Rules = new MODDALC("").GetAllSettings().Tables[0].Select("enabled = true");
		}

		/// <summary>
		/// 启用的Url重写规则,每行有lookfor和sendto
		/// </summary>
		public DataRow[] Rules { get; }
	}
}
