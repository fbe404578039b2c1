/*
 * Holds one product sku so it can be consumed later.
 */
using UnityEngine;

public class GoogleIabConsumeHelper {
	public string sku;
	
	public GoogleIabConsumeHelper(string s) {
		sku = s;
	}
	
	public void Consume() {
		GoogleIAB.consumeProduct(sku);
	}
}
