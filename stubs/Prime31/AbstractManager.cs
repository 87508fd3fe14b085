// Stand-in for the Prime31 plugins' AbstractManager: the shared "prime31" object that the plugins' managers live on.
using UnityEngine;

namespace Prime31
{
	public class AbstractManager
	{
		static GameObject _managerGameObject;

		public static GameObject getPrime31ManagerGameObject()
		{
			if (_managerGameObject == null) _managerGameObject = new GameObject("prime31");
			return _managerGameObject;
		}
	}
}
