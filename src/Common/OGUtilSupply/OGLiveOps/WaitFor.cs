/*
 * Caches shared coroutine yield instructions so waits reuse one object rather than allocating new
 * ones on each yield.
 */
using UnityEngine;
public static class WaitFor
{
	public static WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame ();
	/// <summary>
	/// Names give seconds with the underscore as the decimal point: s0_15 waits 0.15 s.
	/// </summary>
	public static WaitForSeconds s1_3 = new WaitForSeconds (1.3f);
	public static WaitForSeconds s1 = new WaitForSeconds (1f);
	public static WaitForSeconds s0_7 = new WaitForSeconds (0.7f);
	public static WaitForSeconds s0_5 = new WaitForSeconds (0.5f);
	public static WaitForSeconds s0_3 = new WaitForSeconds (0.3f);
	public static WaitForSeconds s0_2 = new WaitForSeconds (0.2f);
	public static WaitForSeconds s0_15 = new WaitForSeconds (0.15f);
	public static WaitForSeconds s0_1 = new WaitForSeconds (0.1f);
	public static WaitForSeconds s0_05 = new WaitForSeconds (0.05f);
	public static WaitForSeconds s0_01 = new WaitForSeconds (0.01f);
	public static WaitForSeconds s0_02 = new WaitForSeconds (0.02f);
}
