/*
 * Gathers localisation key strings in one static class, so that code looks up text through a named
 * constant instead of repeating the key literal. Alongside the constants it holds a placeholder
 * token and a Keys list. Keys is written out by hand, not built from the constants, so the two
 * sets differ: Keys holds "inv_costumes" and "ui_quickstart", which no constant has, and leaves
 * out constants such as name_you, ui_quit_game and the ai_difficulty keys. Adding a constant does
 * not add its key to Keys, and neither changes the other.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Localization
{
    /// <summary>
    /// These are C# const fields, so their values are copied into calling code at compile time;
    /// code in another assembly keeps the old value until it is rebuilt.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// The literal token {n}, kept in one place so every user of it spells it the same way.
        /// </summary>
        public const string wildcard_number = "{n}";

        /// <summary>
        /// In this group each value equals its field name, so the key text can be found from the
        /// identifier and back again.
        /// </summary>
        public const string sso_dialog_ok = "sso_dialog_ok";
        public const string sso_dialog_fail = "sso_dialog_fail";
        public const string sso_nordadex_account_title = "sso_nordadex_account_title";
        public const string sso_have_nordadex_account = "sso_have_nordadex_account";
        public const string sso_activation_email_sent = "sso_activation_email_sent";
        public const string sso_choose_login_password = "sso_choose_login_password";
        public const string sso_email_send_error = "sso_email_send_error";
        public const string sso_email_subscribe = "sso_email_subscribe";
        public const string sso_enter_password = "sso_enter_password";
        public const string sso_enter_email_or_login = "sso_enter_email_or_login";
        public const string sso_login_email_input_placeholder = "sso_login_email_input_placeholder";
        public const string sso_login_failed = "sso_login_failed";
        public const string sso_login_input_placeholder = "sso_login_input_placeholder";
        public const string sso_email_input_placeholder = "sso_email_input_placeholder";
        public const string sso_login_success = "sso_login_success";
        public const string sso_signup_success = "sso_signup_success";
        public const string sso_password_input_placeholder = "sso_password_input_placeholder";
        public const string sso_welcome_message = "sso_welcome_message";
        public const string sso_dialog_title = "sso_dialog_title";
        public const string sso_login_username = "sso_login_username";
        public const string sso_login_email = "sso_login_email";
        public const string sso_login_validated = "sso_login_validated";
        public const string sso_login_not_validated = "sso_login_not_validated";
        public const string sso_login = "sso_login";
        public const string sso_logout = "sso_logout";
        public const string sso_resend_activation_email = "sso_resend_activation_email";
        public const string sso_forgot_password = "sso_forgot_password";
        public const string sso_password_reset_email_sent = "sso_password_reset_email_sent";
        public const string sso_subscribe_newsletter = "sso_subscribe_newsletter";
        public const string sso_login_too_short = "sso_login_too_short";
        public const string sso_login_exists = "sso_login_exists";
        public const string sso_password_too_weak = "sso_password_too_weak";
        public const string sso_invalid_email_title = "sso_invalid_email_title";
        public const string sso_invalid_email_message = "sso_invalid_email_message";
        public const string sso_error_enter_login_email_password = "sso_error_enter_login_email_password";
        public const string sso_error_login_exists = "sso_error_login_exists";
        public const string sso_error_account_not_found = "sso_error_account_not_found";
        /// <summary>
        /// Shared button and status labels, named ui_common_ with the item after the prefix.
        /// </summary>
        public const string ui_common_play = "ui_common_play";
        public const string ui_common_ok = "ui_common_ok";
        public const string ui_common_cancel = "ui_common_cancel";
        public const string ui_common_yes = "ui_common_yes";
        public const string ui_common_no = "ui_common_no";
        public const string ui_common_error = "ui_common_error";
        public const string ui_common_success = "ui_common_success";
        public const string ui_common_quit = "ui_common_quit";
        /// <summary>
        /// Settings screen keys. Lookups use the string value, not the field name, and
        /// settings_languages holds "settings_language", the same string that appears in Keys.
        /// </summary>
        public const string settings_support = "settings_support";
        public const string settings_title = "settings_title";
        public const string settings_languages = "settings_language";
        public const string settings_achievements = "settings_achievements";
        /// <summary>
        /// Pause menu and game setup screen keys.
        /// </summary>
        public const string paused_title = "paused_title";
        public const string pausemenu_resume = "pausemenu_resume";
        public const string gameconfig_title = "gameconfig_title";
        public const string gameconfig_ai = "gameconfig_ai";
        /// <summary>
        /// Unlike the other constants, these three values end in an underscore and none of them
        /// appears in Keys.
        /// </summary>
        public const string cat_text_prefix = "cat_text_";
        public const string cat_title_prefix = "cat_title_";
        public const string cat_colour_prefix = "cat_colour_";
        /// <summary>
        /// Game mode labels. ui_quicktutorial has no matching entry in Keys, which holds
        /// "ui_quickstart" instead.
        /// </summary>
        public const string ui_ranked = "ui_ranked";
        public const string ui_classic = "ui_classic";
        public const string ui_tutorial = "ui_tutorial";
        public const string ui_quicktutorial = "ui_quicktutorial";
        public const string ui_quit_game = "ui_quit_game";
        public const string ui_quit_game_confirm = "ui_quit_game_confirm";
        /// <summary>
        /// Player name labels; name_player_x is the only one of the three that appears in Keys.
        /// </summary>
        public const string name_you = "name_you";
        public const string name_opponent_ranked = "name_opponent_ranked";
        public const string name_player_x = "name_player_x";
        /// <summary>
        /// Prompt and mode keys used during play; of these, only ui_feed_cats appears in Keys.
        /// </summary>
        public const string ui_place_token = "ui_place_token";
        public const string ui_feed_cats = "ui_feed_cats";
        public const string ui_challenge_mode = "ui_challenge_mode";
        public const string ui_signin_message = "ui_signin_message";
        public const string ui_signin = "ui_signin";
        public const string ui_signin_success = "ui_signin_success";
        public const string ui_signin_failed = "ui_signin_failed";
        /// <summary>
        /// results_position_prefix ends in an underscore like the cat_ prefixes above, and also has
        /// no entry in Keys.
        /// </summary>
        public const string results_title = "results_title";
        public const string results_position_prefix = "results_position_";
        public const string ui_congratulations = "ui_congratulations";
        public const string achievement_earned = "achievement_earned";
        public const string select_game_mode = "select_game_mode";
        public const string stray_adopt = "stray_adopt";
        public const string stray_adoption_requirement = "stray_adoption_requirement";
        public const string ui_finished = "ui_finished";
        /// <summary>
        /// Cattery screen labels; all four also appear in Keys.
        /// </summary>
        public const string cattery_label = "cattery_label";
        public const string cattery_cats = "cattery_cats";
        public const string cattery_costumes = "cattery_costumes";
        public const string cattery_toyset = "cattery_toyset";
        /// <summary>
        /// Leaderboard labels for the title and the global and friends views.
        /// </summary>
        public const string leaderboards_title = "leaderboards_title";
        public const string leaderboards_global = "leaderboards_global";
        public const string leaderboards_friends = "leaderboards_friends";
        /// <summary>
        /// Tutorial picker keys; the four of them plus tutorial_select_introduction all appear in
        /// Keys.
        /// </summary>
        public const string tutorial_select_title = "tutorial_select_title";
        public const string tutorial_select_introduction = "tutorial_select_introduction";
        public const string tutorial_select_basic = "tutorial_select_basic";
        public const string tutorial_select_intermediate = "tutorial_select_intermediate";
        public const string tutorial_select_full = "tutorial_select_full";
        public const string achievements_earned_title = "achievements_earned_title";
        public const string empty_cattery = "empty_cattery";
        /// <summary>
        /// One key for each of three difficulty names; none of them appears in Keys.
        /// </summary>
        public const string ai_difficulty_easy = "ai_difficulty_easy";
        public const string ai_difficulty_medium = "ai_difficulty_medium";
        public const string ai_difficulty_hard = "ai_difficulty_hard";
        /// <summary>
        /// Keys for a message and its title, and for the finish label; none of them appears in
        /// Keys.
        /// </summary>
        public const string ui_food_left_message = "ui_food_left_message";
        public const string ui_food_left_title = "ui_food_left_title";
        public const string ui_finish = "ui_finish";
        /// <summary>
        /// Title and message keys for a logout confirmation; neither appears in Keys.
        /// </summary>
        public const string ui_logout_confirm_title = "ui_logout_confirm_title";
        public const string ui_logout_confirm_message = "ui_logout_confirm_message";

        /// <summary>
        /// A public static List rather than a readonly or constant collection, so any code can add
        /// or remove entries at run time and every reader sees the change. Its order differs from
        /// the order of the constants above, and each entry is a plain literal rather than a
        /// reference to a constant.
        /// </summary>
        public static List<string> Keys = new List<string> {
            "sso_nordadex_account_title",
            "sso_have_nordadex_account",
            "sso_activation_email_sent",
            "sso_resend_activation_email",
            "sso_choose_login_password",
            "sso_dialog_fail",
            "sso_dialog_ok",
            "sso_dialog_title",
            "sso_email_send_error",
            "sso_email_subscribe",
            "sso_enter_email_or_login",
            "sso_login",
            "sso_login_email",
            "sso_login_email_input_placeholder",
            "sso_login_failed",
            "sso_login_input_placeholder",
            "sso_email_input_placeholder",
            "sso_login_not_validated",
            "sso_login_success",
            "sso_signup_success",
            "sso_login_username",
            "sso_login_validated",
            "sso_logout",
            "sso_password_input_placeholder",
            "sso_welcome_message",
            "sso_subscribe_newsletter",
            "sso_forgot_password",
            "sso_password_reset_email_sent",
            "sso_login_too_short",
            "sso_login_exists",
            "sso_password_too_weak",
            "sso_enter_password",
            "sso_error_enter_login_email_password",
            "sso_error_login_exists",
            "sso_error_account_not_found",
            "ui_common_cancel",
            "ui_common_no",
            "ui_common_ok",
            "ui_common_play",
            "ui_common_yes",
            "ui_common_error",
            "ui_common_success",
            "ui_common_quit",
            "settings_title",
            "settings_support",
            "settings_language",
            "settings_achievements",
            "paused_title",
            "pausemenu_resume",
            "gameconfig_title",
            "inv_costumes",
            "ui_ranked",
            "ui_classic",
            "ui_tutorial",
            "ui_quickstart",
            "results_title",
            "ui_congratulations",
            "achievement_earned",
            "select_game_mode",
            "stray_adopt",
            "stray_adoption_requirement",
            "name_player_x",
            "ui_finished",
            "cattery_label",
            "cattery_cats",
            "cattery_costumes",
            "cattery_toyset",
            "leaderboards_title",
            "leaderboards_global",
            "leaderboards_friends",
            "tutorial_select_title",
            "tutorial_select_basic",
            "tutorial_select_introduction",
            "tutorial_select_intermediate",
            "tutorial_select_full",
            "achievements_earned_title",
            "ui_feed_cats",
            "empty_cattery"
        };
    }
}
