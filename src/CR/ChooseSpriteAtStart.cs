using ELLEDEX;
using UnityEngine;

namespace CR
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class ChooseSpriteAtStart : MonoBehaviour {

		public Sprite[] sprites;		//All sprites we can use
		/// <summary>
		/// The static index is shared by every instance and every scene, so sprites cycle across
		/// objects in Start order.
		/// </summary>
		public static int currentIndex;		//If we don't use random, this lets us know where the index is. If we use random, it should be independant
		public bool useRandom;		//Determines how we will choose sprites

		
		// Use this for initialization
		void Start () {
			if(sprites.Length <= 0){
				return;
			}

			SpriteRenderer spriteRend = this.GetComponent<SpriteRenderer>();

			//If we use random, we just take ant random sprite from the list.
			if (useRandom) {
				int randomInt = DataManager.GetRandomRange(0, sprites.Length);
				spriteRend.sprite = sprites [randomInt];
			}

			//if we don't use random, we take it from our increasing stack.
			else {
				// The index wraps when it passes the end. It is compared against this instance's
				// array, which may be shorter than another's.
				if(currentIndex >= sprites.Length)
					currentIndex = 0;
				
				spriteRend.sprite = sprites [currentIndex];
				currentIndex++;
			}
		}
	}
}
