using UnityEngine;

/// <summary>
/// Base of a script that exists once in the scene; Instance finds it on first use.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;

	public static T Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = (T)FindObjectOfType(typeof(T));
			}
			return m_instance;
		}
	}
}
