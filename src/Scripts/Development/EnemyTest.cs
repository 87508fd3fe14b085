/*
 * Builds a scrollable list with one button per child of the enemy container. Clicking a button
 * shows only that child and records it as current. The two play buttons then restart an animation
 * state on the current child's Base object.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyTest : MonoBehaviour {

	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private GameObject enemy;
	[SerializeField] private GameObject item;

	private GameObject currentEnemy;
	[SerializeField] private Text currentEnemyName;

	void Start () {

		// Each child gets a cloned list item. The item itself serves as the template and is hidden
		// at the end, so only the clones stay visible.
		foreach( Transform t in enemy.transform )
		{
			GameObject go = GameObject.Instantiate( item );
			go.FindDeep( "Text", false ).GetComponent<Text>().text = t.name;
			go.GetComponent<Button>().onClick.AddListener( RegistEnemy( t, t.name ) );
			go.SetActive( true );
			go.transform.SetParent( scrollRect.content.transform, false );

			GameObject enemyBase = t.gameObject.FindDeep( "Base", false );
			EventRegister er = enemyBase.GetComponent<EventRegister>();
			if( er != null )
			{
				er.callback = ( eventName ) => {
					Debug.Log( "eventName:" + eventName );
				};
			}

			// All children start hidden, so nothing shows until a button is pressed.
			t.gameObject.SetActive( false );
		}

		item.SetActive( false );
	}

	private UnityEngine.Events.UnityAction RegistEnemy( Transform enemyTransform, string enemyName )
	{
		return () => {

			foreach( Transform t in enemy.transform )
			{
				t.gameObject.SetActive( false );
			}

			Debug.Log( "name:" + enemyTransform.name );
			enemyTransform.gameObject.SetActive( true );

			this.currentEnemy = enemyTransform.gameObject;
			this.currentEnemyName.text = enemyName;
		};
	}

	public void OnClickStayButton()
	{
		// Before any list button is clicked, currentEnemy is null and both play buttons do
		// nothing.
		if( this.currentEnemy == null )
			return;

		this.currentEnemy.FindDeep("Base", false).GetComponent<Animator>().Play("astay_f", 0, 0f);
	}

	public void OnClickAttackButton()
	{
		if( this.currentEnemy == null )
			return;

		this.currentEnemy.FindDeep("Base", false).GetComponent<Animator>().Play("attack_f", 0, 0f);
	}
}
