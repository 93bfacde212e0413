// Stand-in for Unity's UI module: UnityEngine.UI.Text (text and colour kept, nothing drawn), and the
// UnityEngine.EventSystems and UnityEngine.Advertisements namespaces, which the code only imports.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Color m_Color = Color.white;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}
}

namespace UnityEngine.EventSystems { }

namespace UnityEngine.Advertisements { }
