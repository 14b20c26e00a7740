using System;
using UnityEngine;
using UMT;

/// <summary>
/// Этот класс представляет из себя расширенную реализацию генератора MersenneTwister (http://en.wikipedia.org/wiki/Mersenne_twister ) и аналогичен MTRandom из шейдерной библиотеки.
/// Используйте его тогда, когда Вам необходим расчет на клиенте и сервере одинакового и воспроизводимого результата.
/// </summary>
/// <remarks>
/// Опирается на UnifiedMersenneTwister, расширенный C# вариант MT.
/// С ним в игру приходят преобразования, аналоги функций шейдерного MTRandom а также дополнительные функции генерации случайных точек в кубе, сфере, и на ободе.
/// Пользоваться можно так: 
/// MTRandom _rand = new MTRandom(32566); // пустили генератор бесшовных случайных чисел от 0.0000000...000 до 0.9999999...9999
/// Debug.Log( _rand.value() ); // каждый запуск возвращает один и тот же 32-битный результат от 0.0 до 1.0 полностью независимо от платформы 
/// 
/// </remarks>
public class MTRandom
{

	/// <summary>
	/// Every method below draws from this one generator, so the same seed gives the same results on
	/// client and server only if the same calls are made in the same order.
	/// </summary>
	private MersenneTwister _rand;


	#region Constructors

	/// <summary>
	/// Инициализация + задание "паттерна" ряда.
	/// </summary>
	/// <param name="seed">Число, опредляющее этот ряд. Целые числа от 0 до 2147483645. </param>
	public MTRandom(Int32 seed)
	{
		// The same seed always starts the same sequence.
		this._rand = new MersenneTwister(seed);
	}

	/// <summary>
	/// Инициализация + задание "паттерна" ряда.
	/// </summary>
	/// <param name="phrase">Любая строка поддерживающая ASCII кодировку.</param>
	public MTRandom(string phrase)
	{
		// Each char becomes its UTF-16 code as the seed key; for example "ab" gives {97, 98}. A
		// null phrase throws here.
		char[] charArray = phrase.ToCharArray();

		int[] intArray = new int[charArray.Length];
		for (int j = 0; j < charArray.Length; j++) {
			intArray [j] = Convert.ToInt32 (charArray [j]);
		}
		this._rand = new MersenneTwister (intArray);
	}
	#endregion


	#region "Points"



	///<summary> Точка внутри круга.</summary>
	///<returns>
	/// Vector2 всегда с одинаковыми аргументами в разное время на Windows, Mac, iOS
	///</returns>
	public Vector2 PointInADisk(){
		// Passed by ref, so the helper advances this generator and changes every value drawn after
		// it.
		return RandomDisk.Disk(ref this._rand);
	}


	///<summary> Точка внутри куба. Не смещена к вершинам как в случае сферы. distance are uniformly distributed.</summary>
	///<returns>
	/// Vector3 всегда с одинаковыми аргументами в разное время на Windows, Mac, iOS
	///</returns>
	public Vector3 PointInACube()
	{
		return	RandomCube.Volume(ref this._rand);
	}

	///<summary> Точка на поверхности куба. Не смещена к вершинам как в случае сферы.</summary>
	///<returns>
	/// Vector3 всегда с одинаковыми аргументами в разное время на Windows, Mac, iOS
	///</returns>
	public Vector3 PointOnACube()
	{
		return  RandomCube.Surface(ref this._rand);
	}

	///<summary> Точка на поверхности сферы.</summary>
	///<returns>
	/// Vector3 всегда с одинаковыми аргументами в разное время на Windows, Mac, iOS
	///</returns>
	public Vector3 PointOnASphere()
	{
		return  RandomSphere.Surface(ref this._rand);

	}

	///<summary> Точка внутри сферы.</summary>
	///<returns>
	/// Vector3 всегда с одинаковыми аргументами в разное время на Windows, Mac, iOS
	///</returns>
	public Vector3 PointInASphere()
	{
		return  RandomSphere.Volume(ref this._rand);

	}

	///<summary>Точка на поверхности сферы в конусе направленом из центра к поверхности.</summary>
	///<param name="spotAngle">Угол конуса в радианах.</param>
	///<returns>
	/// Vector3 всегда с одинаковыми аргументами в разное время на Windows, Mac, iOS
	///</returns>
	public Vector3 PointOnCap(float spotAngle)
	{
		return RandomSphere.GetPointOnCap(spotAngle, ref this._rand);

	}

	///<summary>Точка на поверхности сферы в кольце в направлении из центра к поверхности.</summary>
	///<param name="innerAngle">Внутренний угол кольца в радианах.</param>
	///<param name="outerAngle">Наружний угол кольца в радианах.</param>
	///<returns>
	/// Vector3 всегда с одинаковыми аргументами в разное время на Windows, Mac, iOS
	///</returns>
	public Vector3 PointOnRing(float innerAngle, float outerAngle)
	{
		return  RandomSphere.GetPointOnRing(innerAngle, outerAngle, ref this._rand);

	}
	#endregion


	#region "Simple functions"


	/// <summary>
	/// Получает следующее число ряда от 0.0 до 1.0.
	/// </summary>
	public float value()
	{
		// Each call consumes one value from the sequence.
		return this._rand.NextSingle(true);
	}

	/// <summary>
	/// Число от 0.0 до 1.0 модифицированное с помощью нормального распределения функцией Box–Muller_transform .
	/// </summary>
	/// <param name="temperature">Температура (неопределенность, резкость) распределения. Чем она выше, тем более плоским и широким выглядит распределение чисел. Рекомендованные значения 0.1<temperature<1.8.</param>
	public float valueNorm(float temperature)
	{
		// Draws one value, then reshapes it; it consumes the same amount of the sequence as
		// value().
		return (float)NormalDistribution.Normalize(this._rand.NextSingle(true), temperature);
	}

	/// <summary>
	/// Число от 0.0 до 1.0 модифицированное с помощью функции степенного распределения (закон Ципфа, http://en.wikipedia.org/wiki/Zipf%27s_law).
	/// </summary>
	/// <param name="temperature">Температура (неопределенность, резкость) распределения. Чем она выше, тем более плоским и широким выглядит распределение чисел.</param>
	public float valuePower(float temperature)
	{
		return (float)PowerLaw.Normalize(this._rand.NextSingle(true), temperature, 0f, 1f);
	}

	/// <summary>
	/// Получение псевдорандомного цвета видимого глазом (если это диапазон видимого света). В основе - преобразование волны(тут) в цвет (тут https://en.wikipedia.org/wiki/Wavelength и https://en.wikipedia.org/wiki/HSL_and_HSV#From_HSL)
	/// </summary>
	/// <returns>Color</returns>
	public Color color()
	{
		// One draw is mapped to a colour, so colours stay in step with the rest of the sequence.
		return WaveToRgb.LinearToRgb(this._rand.NextSingle(true));
	}

	#endregion
	#region "Static functions"
	/// <summary>
	/// Масштабирует данное число(допустим, значение из генератора MTRandom(от 0.0 до 1.0)) в заданный диапазон.
	/// </summary>
	public static float ScaleFloatToRange(float x, float newMin, float newMax, float oldMin, float oldMax)
	{
		// Maps x linearly from [oldMin, oldMax] to [newMin, newMax]; note the new range comes
		// first. Example: x = 0.25, old 0..1, new 10..20 gives 0.25 / (1 / 10) + 10 = 12.5. oldMin
		// equal to oldMax divides by zero and yields an infinite or NaN result.
		return  ((x - oldMin) / ((oldMax - oldMin) / (newMax - newMin))) + newMin;
	}



	#endregion
}
