using System.Collections.Generic;

namespace MyGame
{
	/// <summary>
	/// The local player's skills, built from the skill table on first use.
	/// </summary>
	public class SkillDataCenter
	{
		public float lastSkillTime;
		private Dictionary<int, SkillListVO> _skills = new Dictionary<int, SkillListVO>();

		/// <summary>Null when the skill table has no row for the id.</summary>
		public SkillListVO getSkillData(int skillId)
		{
			SkillListVO vo;
			if (!_skills.TryGetValue(skillId, out vo) && LuaConfigUtil.getConfigInt("skill", skillId.ToString(), "id") == skillId)
			{
				vo = new SkillListVO(skillId);
				_skills[skillId] = vo;
			}
			return vo;
		}

		public void Reset()
		{
			_skills.Clear();
			lastSkillTime = 0;
		}
	}
}
