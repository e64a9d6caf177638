/*
 * Republishes a UI click as an observable click event.
 */
using UnityEngine;
using UniRx;

public class PopupLayer : MonoBehaviour
{
    public Subject<Unit> click = new Subject<Unit>();

	public void Click()
    {
        click.OnNext(Unit.Default);
    }
}
