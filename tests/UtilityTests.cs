using System.Globalization;
using System.Threading;
using Xunit;

public class UtilityTests
{
	[Fact]
	public void MoneyAndTimesAreFormattedForTheScreens()
	{
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		Assert.Equal("£1,234,567", AWUtils.FormatMoney(1234567));
		Assert.Equal("£0", AWUtils.FormatMoney(0));
		Assert.Equal("2:05", AWUtils.FormatToHoursMinutes(125));
		Assert.Equal("0:59", AWUtils.FormatToMinutesSeconds(59));
		Assert.Equal("61:00", AWUtils.FormatToMinutesSeconds(3660));
	}

	[Fact]
	public void RomanNumeralsUseTheSubtractiveForms()
	{
		Assert.Equal("II", AWUtils.ToRoman(2));
		Assert.Equal("IV", AWUtils.ToRoman(4));
		Assert.Equal("IX", AWUtils.ToRoman(9));
		Assert.Equal("XIV", AWUtils.ToRoman(14));
		Assert.Equal("MCMXCIV", AWUtils.ToRoman(1994));
	}

	[Fact]
	public void DeadzoneCutsSmallStickValuesOnly()
	{
		Assert.Equal(0f, AWUtils.CutDeadzone(0.1f, 0.2f));
		Assert.Equal(0f, AWUtils.CutDeadzone(-0.2f, 0.2f));
		Assert.Equal(-0.5f, AWUtils.CutDeadzone(-0.5f, 0.2f));
	}

	[Fact]
	public void EarningsAddUpAndTheWeekRanksAndResetsThem()
	{
		var company = new Company();
		var player = new Employee(Employee.ControlModes.Human, 0);
		var rival = new Employee(Employee.ControlModes.Human, 300);
		company.RegisterEmployee(player);
		company.RegisterEmployee(rival);
		company.RegisterEmployee(player);
		Assert.Equal(2, company.Employees.Count);

		player.AddEarnings(250);
		player.AddEarnings(100);
		Assert.Equal(350, player.Earnings);

		company.OnDayStart(1);
		Assert.Same(player, company.Employees[0]);

		company.OnWeekStart();
		Assert.Equal(0, player.Earnings);
		Assert.Equal(0, rival.Earnings);
	}
}
