/*
 * Describes a ship stat that grows linearly with upgrade grade, with one Cost per grade; the
 * number of costs sets the maximum grade.
 */
using System;
using System.Linq;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config {
    public class ShipParameter {
        public ShipParameter(float basicValue, float gradeInc, params Cost[] baseCosts) {
            this.basicValue = basicValue;
            this.gradeInc = gradeInc;
            gradeCosts = baseCosts;
        }

        public float basicValue { get; private set; }
        public float gradeInc { get; private set; }
        public int maxGrade { get { return gradeCosts.Length; } }
        private Cost [] gradeCosts;

        public float Value(int grade) {
            // Example: basic 100, increment 5 and grade 3 give 115.
            return basicValue + grade * gradeInc;
        }

		/// <summary>
		/// Grades are 1-based: grade 1 reads the first cost, and a grade above maxGrade yields
		/// null.
		/// </summary>
		public Cost? GetGradeCost(int grade) {
			if (grade > maxGrade) return null;
			if (gradeCosts.Length < grade) throw new IndexOutOfRangeException("try to get cost for "+grade+" grade, contains costs for "+gradeCosts.Length+" costs");
			return gradeCosts[grade - 1];
		}

        public int SumGradeCost(int toGrade) {
            // Sums only the Money part of the first toGrade costs; a toGrade past the end sums
            // them all.
            return gradeCosts.Take(toGrade).Sum(c => c[Currency.Money]);
        }
    }

    
}
