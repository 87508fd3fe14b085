/*
 * Wraps a UnitVO with a rental flag; the class is declared in the global namespace, not in
 * Jalriren.VO.
 */
using UnityEngine;
using Jalriren.VO;

public class FieldPartyVO
{
	public bool is_rental_unit;
	public UnitVO unit_vo;

}
