/*
 * Holds a public static array of lowercase sea-themed adjectives. The field is not readonly, so
 * any caller can replace the array or change its entries.
 */
using System;
using UnityEngine;

public static class NauticalAdjectives
{
	public static String[] list = { "beautiful", "billowing", "blue", "briney", "bruny", "calming", "clear", "crashing", "crystal", "dark", "deep", "dripping", "ebbing", "endless", "fishy", "flowing", "foamy", "fresh", "moist", "mystic", "nautical", "oceanic", "peaceful", "placid", "pounding", "relaxing", "roaring", "rocking", "rocky", "rolling", "salty", "scary", "soaked", "spraying", "tempestuous", "tidal", "turbulent", "turquoise", "vast", "violent", "wavy", "wet" };
}
