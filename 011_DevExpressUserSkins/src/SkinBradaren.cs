/*
 * Three read-only properties each return a two-string array: a title, then that title lowercased
 * with a period.
 */
namespace DevExpress.UserSkins {
    public class SkinBradaren
    {
        public SkinBradaren() { }

		public string[] SkinInfo1 {
			get {
				// Each read builds a new array, so editing one result leaves later reads
				// unchanged.
				return new string[] {
					@"One pieces",
					@"one pieces."
				};
			}
		}

		public string[] SkinInfo2 {
			get {
				return new string[] {
					@"Bradaren Theme",
					@"bradaren theme."
				};
			}
		}

		public string[] SkinInfo3 {
			get {
				return new string[] {
					@"Kimetsu no yaiba",
					@"kimetsu no yaiba."
				};
			}
		}

    }
}
