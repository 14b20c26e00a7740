/*
 * Counts live craft placeholders and compares the count to Value. ID -1 counts every placeholder,
 * and any other ID counts only placeholders whose RecipeID equals it.
 */
namespace Helper {
	public class CraftPlaceholdersCountCondition : ValueComparisonConditionWithID {
		private RecipeIdentifiers recipeIdentifiers;

		public CraftPlaceholdersCountCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type) { }

		/// <summary>
		/// Resolves RecipeIdentifiers.S on the first call and reuses it afterwards.
		/// </summary>
		protected override IdentifiersBase GetIdentifiers() {
			if (recipeIdentifiers == null)
				recipeIdentifiers = RecipeIdentifiers.S;
			return recipeIdentifiers;
		}

		protected override float GetCurrentValue() {
			if (ID == -1)
				return ConstructionPlaceholderTrigger.AllPlaceholders.Count;

			int number = 0;
			// For example, three placeholders with recipe IDs 4, 4 and 7 give 2 when ID is 4.
			for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++) {
				ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
				if (placeholder.RecipeID == ID)
					number++;
			}
			return number;
		}
	}
}
